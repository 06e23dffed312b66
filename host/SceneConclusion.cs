using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildConclusion()
    {
        Kit.Add<EventSystem>("EventSystem");
        ConclusionControl control = Kit.Add<ConclusionControl>("ConclusionControl");
        Kit.Set(control, "_texts", Resources.Load<TextCollection>("Texts/conclusion"));
        Kit.Set(control, "_ted", Kit.Add<Image>("Ted", control));
        control._text = Kit.Add<Wrapped>("EndingText", control);
        control._conclusionLeftLabel = Kit.Add<Wrapped>("LeftLabels", control);
        control._conclusionLeftValue = Kit.Add<Wrapped>("LeftValues", control);
        control._conclusionRightLabel = Kit.Add<Wrapped>("RightLabels", control);
        control._conclusionRightValue = Kit.Add<Wrapped>("RightValues", control);
        Kit.Fader(control);
    }
}
