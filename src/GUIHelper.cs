using System;
using System.Collections;
using Assets.Scripts.GUI;
using Loading;
using UnityEngine;

public static class GUIHelper
{
    /// <summary>
    /// Opens (fadeIn: radius 0 to 1) or closes (1 to 0) the registered CircleFader over time,
    /// after delay; CircleFader.IsActive is true meanwhile. instant jumps to the end radius,
    /// showFader enables the fader's image first, hideFaderAtEnd disables it afterwards. Then
    /// onFadeDone(fadeIn) and onEnd are called.
    /// </summary>
    public static IEnumerator DoCircleFade(bool fadeIn, float time, float delay = 0f, bool instant = false,
        bool showFader = false, Action<bool> onFadeDone = null, bool hideFaderAtEnd = false, Action onEnd = null)
    {
        CircleFader.IsActive = true;
        CircleFader fader = Loader.CircleFader;
        if (fader && showFader)
        {
            fader.SetCircleFaderActive(true);
        }
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        float from = fadeIn ? 0f : 1f;
        float to = fadeIn ? 1f : 0f;
        for (float t = 0f; !instant && t < time; t += Time.deltaTime)
        {
            if (fader)
            {
                fader.SetRadius(Mathf.Lerp(from, to, t / time));
            }
            yield return null;
        }
        if (fader)
        {
            fader.SetRadius(to);
            if (hideFaderAtEnd)
            {
                fader.SetCircleFaderActive(false);
            }
        }

        CircleFader.IsActive = false;
        if (onFadeDone != null)
        {
            onFadeDone(fadeIn);
        }
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
