using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
    // No intro ships, so _introSceneName stays empty and Startup goes on to the main menu.
    static void BuildStart()
    {
        Kit.Add<EventSystem>("EventSystem");
        Startup startup = Kit.Add<Startup>("Startup");
        Kit.Set(startup, "_errorText", Kit.Label("ErrorText", startup));
    }
}
