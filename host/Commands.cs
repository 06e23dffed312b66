using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The typed commands: the host's input to the game, one line each. Every input command is followed by a frame.
/// </summary>
public static class Commands
{
    public const float FrameSeconds = 1 / 60f;

    const string Help = "commands: wait SECONDS | frames N | key NAME | click NAME | down NAME | up [NAME] | drag NAME DX DY"
        + " | hit NAME | touch | focus on|off | orient NAME | show | scene | quit";

    static GameObject _held;

    /// <summary>Runs one command line; false when the session ends (quit typed, or the game quit).</summary>
    public static bool Run(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string rest = string.Join(" ", words, 1, words.Length - 1);
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "frames": for (int i = int.Parse(rest); i > 0 && !Engine.QuitRequested; i--) Frame(); break;
                case "key": Key(Enum.Parse<KeyCode>(rest, true)); break;
                case "click": SendTo(rest, Click); break;
                case "down": SendTo(rest, go => Report(go.name, (_held = EventSystem.Down(go, Point(go)) ? go : null) != null)); break;
                case "up": _held = null; Report("up (nothing held?)", EventSystem.Up()); Frame(); break;
                case "drag": Drag(string.Join(" ", words, 1, words.Length - 3), Number(words[^2]), Number(words[^1])); break;
                case "hit": SendTo(rest, Hit); break;
                case "touch": Input.touchCount = 1; Frame(); Input.touchCount = 0; break;
                case "focus" when rest == "on" || rest == "off": Engine.SetFocus(rest == "on"); Frame(); break;
                case "orient": Input.deviceOrientation = Enum.Parse<DeviceOrientation>(rest, true); Frame(); break;
                case "show": Show(); break;
                case "scene": Console.WriteLine(SceneManager.GetActiveScene().name); break;
                default: Console.WriteLine(Help); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine(Help);
        }
        return !Engine.QuitRequested;
    }

    public static void Frame()
    {
        Engine.Step(FrameSeconds);
    }

    /// <summary>Runs frames for that much game time while as much wall-clock time passes (until the game quits).</summary>
    public static void Wait(float seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 1; i <= Math.Round(seconds / FrameSeconds) && !Engine.QuitRequested; i++)
        {
            Frame();
            double ahead = i * FrameSeconds - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }
    }

    /// <summary>The active object of that name, a visible one first.</summary>
    public static GameObject Find(string name)
    {
        GameObject found = null;
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.name == name)
            {
                if (Visible(t.gameObject))
                {
                    return t.gameObject;
                }
                found = found ?? t.gameObject;
            }
        }
        return found;
    }

    // Hidden when it or a parent is scaled to nothing, or the nearest Daikon Forge control at or above it is hidden.
    static bool Visible(GameObject go)
    {
        bool visible = true;
        bool dfChecked = false;
        for (Transform t = go.transform; t != null && visible; t = t.parent)
        {
            visible = t.localScale.x != 0f && t.localScale.y != 0f;
            dfControl control = t.GetComponent<dfControl>();
            if (control != null && !dfChecked)
            {
                dfChecked = true;
                visible &= control.IsVisible;
            }
        }
        return visible;
    }

    static void SendTo(string name, Action<GameObject> send)
    {
        GameObject go = Find(name);
        if (go == null || !Visible(go))
        {
            Console.WriteLine("no visible object " + name);
            return;
        }
        send(go);
        Frame();
    }

    static void Report(string what, bool delivered)
    {
        if (!delivered)
        {
            Console.WriteLine(what + ": input blocked");
        }
    }

    static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Frame();
        Input.SetKey(key, false);
        Frame();
    }

    // A mouse-down script (Unity's OnMouseDown), a Daikon Forge control, or else the UI under the pointer.
    static void Click(GameObject go)
    {
        bool hasMouseDown = false;
        foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
        {
            hasMouseDown |= script.isActiveAndEnabled && script.GetType().GetMethod("OnMouseDown",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null;
        }
        if (hasMouseDown)
        {
            go.SendMessage("OnMouseEnter");
            go.SendMessage("OnMouseDown");
        }
        dfControl control = go.GetComponent<dfControl>();
        if (control != null)
        {
            Report(go.name, control.DoClick() || hasMouseDown);
        }
        else if (!hasMouseDown)
        {
            Report(go.name, EventSystem.Click(go, Point(go)));
        }
    }

    // A Daikon Forge slider takes the drag from its input manager; the rest from the held pointer.
    static void Drag(string name, float dx, float dy)
    {
        SendTo(name, go =>
        {
            dfSlider slider = go.GetComponent<dfSlider>();
            if (slider != null)
            {
                Report(go.name, slider.DoDrag(new Vector2(dx, dy)));
                return;
            }
            if (_held != go)
            {
                _held = EventSystem.Down(go, Point(go)) ? go : null;
            }
            Report(go.name, EventSystem.DragBy(new Vector2(dx, dy)));
        });
    }

    static void Hit(GameObject go)
    {
        CharacterController player = UnityEngine.Object.FindObjectOfType<CharacterController>();
        Collider body = go.GetComponent<Collider>();
        if (player == null || body == null)
        {
            Console.WriteLine("hit needs a player and a collider on " + go.name);
            return;
        }
        player.Hit(body);
    }

    static void Show()
    {
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (!Visible(t.gameObject))
            {
                continue;
            }
            foreach (Behaviour part in t.gameObject.GetComponents<Behaviour>())
            {
                string text = Seen(part);
                if (part.isActiveAndEnabled && !string.IsNullOrEmpty(text))
                {
                    Console.WriteLine(t.name + ": " + text.TrimEnd().Replace("\n", "\n    "));
                }
            }
        }
    }

    // What the screen shows of it: a text, a picture by its sprite's name in brackets, a slider's value.
    static string Seen(Behaviour part)
    {
        switch (part)
        {
            case Text ui: return ui.text;
            case dfLabel df: return df.Text;
            case dfRichTextLabel rich: return rich.Text;
            case Image image: return image.sprite == null || image.sprite.name == "" ? null : "[" + image.sprite.name + "]";
            case dfSprite sprite: return string.IsNullOrEmpty(sprite.SpriteName) ? null : "[" + sprite.SpriteName + "]";
            case Slider slider: return SliderValue(slider.value, slider.minValue, slider.maxValue);
            case dfSlider slider: return SliderValue(slider.Value, slider.MinValue, slider.MaxValue);
            default: return null;
        }
    }

    static string SliderValue(float value, float min, float max)
    {
        return string.Format(CultureInfo.InvariantCulture, "slider {0:0.##} of {1:0.##}..{2:0.##}", value, min, max);
    }

    static Vector2 Point(GameObject go)
    {
        return new Vector2(go.transform.position.x, go.transform.position.y);
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
