using System.Collections.Generic;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildLoading()
    {
        Kit.Add<EventSystem>("EventSystem");
        Kit.Add<Camera>("Camera");
        LoadingSetup setup = Kit.Add<LoadingSetup>("LoadingSetup");
        Kit.Set(setup, "_backgroundImage", Kit.Add<Image>("Background", setup));
        Kit.Set(setup, "_loadingScreens", new[]
        {
            LoadingScreen("LoadingScreenDay", setup, new Color(0.93f, 0.85f, 0.6f)),
            LoadingScreen("LoadingScreenNight", setup, new Color(0.2f, 0.25f, 0.4f)),
            LoadingScreen("LoadingScreenBlast", setup, new Color(0.9f, 0.45f, 0.2f)),
        });
        Kit.Fader(setup);
        LoadingIcon icon = Kit.Add<LoadingIcon>("LoadingIcon", setup);
        Kit.Set(icon, "_image", icon.GetComponent<Image>());
        icon._text = Kit.Add<Wrapped>("LoadingText", icon);
    }

    // A screen's panel and images stay off until LoadingSetup picks that screen.
    static SLoadingScreen LoadingScreen(string name, Component parent, Color backColor)
    {
        GameObject panel = Kit.Obj(name, parent, false);
        List<Image> images = new List<Image>();
        foreach (string part in new[] { "Picture", "Frame" })
        {
            Image image = Kit.Add<Image>(name + part, panel.transform);
            image.enabled = false;
            images.Add(image);
        }
        return new SLoadingScreen { GuiPanel = panel, BackColor = backColor, Images = images };
    }
}
