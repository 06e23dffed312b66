using System.Text;

/// <summary>
/// Texts of languages without spaces (JA, ZH) mark their break points with zero-width spaces;
/// ClearDelimiters removes them where the text is shown unwrapped.
/// </summary>
public class WordWrapper
{
    private const char Delimiter = '\u200B';
    private static readonly WordWrapper _instance = new WordWrapper();

    public static WordWrapper GetInstance()
    {
        return _instance;
    }

    public StringBuilder ClearDelimiters(StringBuilder text)
    {
        return text.Replace(Delimiter.ToString(), string.Empty);
    }
}
