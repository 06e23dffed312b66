using UnityEngine;

public class AspectRatioEntry
{
    public float AspectRatio;
}

/// <summary>The screen's aspect ratio, from the main camera or else the screen size.</summary>
public class ResolutionHandler : MonoBehaviour
{
    public AspectRatioEntry SelectedAspectRatio
    {
        get
        {
            Camera camera = Camera.main;
            return new AspectRatioEntry { AspectRatio = camera ? camera.aspect : (float)Screen.width / Screen.height };
        }
    }

    public static bool Is43(float aspectRatio)
    {
        return Mathf.Abs(aspectRatio - 4f / 3f) < 0.05f;
    }
}
