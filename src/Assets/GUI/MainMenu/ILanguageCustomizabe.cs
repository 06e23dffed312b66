/*
 * Contract for components that are told the current language through LanguageCustomize.
 */
namespace Assets.GUI.MainMenu
{
    public interface ILanguageCustomizabe
    {
        void LanguageCustomize(string currentLaunguage);
    }
}
