using UnityEngine;

/// <summary>
/// One builder per scene the game loads, each in its own file of this partial class.
/// </summary>
public static partial class Scenes
{
    public const string Start = "startup";

    public static void RegisterAll()
    {
        Engine.RegisterScene(Start, BuildStart);
        Engine.RegisterScene(Loading.Loader.LoadingSceneName, BuildLoading);
        Engine.RegisterScene("main_menu", BuildMainMenu);
        Engine.RegisterScene("level_scavenge", BuildScavenge);
        Engine.RegisterScene("level_survival", BuildSurvival);
        Engine.RegisterScene("conclusion", BuildConclusion);
    }
}
