/*
 * Runs a loading screen. Start subscribes to the loader's done event, turns on one randomly chosen
 * layout, and starts a circle fade-in. When loading ends, End raises OnEnd, unsubscribes and
 * starts a fade-out. OnDestroy also unsubscribes and stops coroutines so the static event cannot
 * call into a destroyed object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Loading;

/// <summary>
/// Describes one loading layout: a panel, a background colour and images that SetActive switches on
/// or off together.
/// </summary>
[Serializable]
public struct SLoadingScreen {
    [SerializeField]
    private GameObject _guiPanel;
    [SerializeField]
    private Color _backColor;
    [SerializeField]
    private List<Image> _images;

    public GameObject GuiPanel {
        get { return _guiPanel; }
        set { _guiPanel = value; }
    }

    public Color BackColor {
        get { return _backColor; }
        set { _backColor = value; }
    }
    
    public List<Image> Images {
        get { return _images; }
        set { _images = value; }
    }

    public void SetActive(bool active) {
        GuiPanel.SetActive(active);
        foreach (var oneImage in Images) {
            oneImage.enabled = active;
        }
    }
}

public class LoadingSetup : MonoBehaviour {
    [SerializeField]
    private SLoadingScreen[] _loadingScreens;
    [SerializeField]
    private Image _backgroundImage;

    public delegate void Activator();
    public event Activator OnEnd;
    
    private void Start() {
        Loader.OnLoadDone += End;
        SetupLoadingContent();
        StartCoroutine(GUIHelper.DoCircleFade(true, 0.45f));
    }
    

    private void OnDestroy() {
        Loader.OnLoadDone -= End;
        StopAllCoroutines();
    }
    
    private void End(string levelName, float progress, bool complete) {
        if (OnEnd != null) {
            OnEnd.Invoke();
        }
        // Unsubscribing here keeps a later load-done event from raising OnEnd a second time.
        Loader.OnLoadDone -= End;
        StartCoroutine(GUIHelper.DoCircleFade(false, 0.35f));
    }
    
    private void SetupLoadingContent() {
        if (_loadingScreens != null && _loadingScreens.Length > 0) {
            // Integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can
            // be picked; the struct is copied, but its panel and images are references, so
            // activating the copy affects the shared objects.
            var freshScreen = _loadingScreens[UnityEngine.Random.Range(0, _loadingScreens.Length)];
            freshScreen.SetActive(true);
            if (_backgroundImage) {
                _backgroundImage.color = freshScreen.BackColor;
                StartCoroutine(RotateBackground());
            }
        }
    } 

    public IEnumerator RotateBackground() {
        while (true) {
            // Turns 0.5 degrees per step, with each wait lasting at least one frame, so at 60
            // frames a second it turns about 30 degrees a second, until the coroutines stop.
            _backgroundImage.rectTransform.Rotate(0, 0, 0.5f);
            yield return new WaitForSeconds(0.01f);
        }
    }
}
