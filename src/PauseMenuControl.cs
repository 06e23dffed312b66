/*
 * Drives the in-game pause menu. Escape or the menu buttons toggle pause, which raises Pause or
 * Unpause, sets Time.timeScale to 0 or 1, switches the dfInputManager and toggles SoundManager
 * pausing. At Start the pause GUI's tween bindings are wired so its Show and Hide tweens play on
 * those two events. A shared _exit flag blocks further toggles; day end and ExitToMenu set it, and
 * day start clears it. Exit and restart unpause first, then run a circle fade whose callback is a
 * GameFlow method.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.GUI;
using System.Collections.Generic;
using UnityEngine;

public class PauseMenuControl : MonoBehaviour
{
    public delegate void PauseControl();
    /// <summary>
    /// Both events are raised before Time.timeScale changes, and Initialize binds the pause GUI's
    /// tweens to them by name.
    /// </summary>
    public event PauseControl Pause;
    public event PauseControl Unpause;

    [SerializeField]
    private GameObject _pauseGUI;
    [SerializeField]
    private GameFlow _gameFlow;
    [SerializeField]
    private SurvivalControl _survivalControl;
    [SerializeField]
    private dfInputManager _inputManager;

    private bool _paused;
	private bool _canPause;
    private bool _initialized;
    private bool _exit;
    /// <summary>
    /// Stays true until the first Update has copied the stored settings into the sliders.
    /// </summary>
    private bool _updateSliders = true;

    private List<dfTweenEventBinding> _eventsCache = new List<dfTweenEventBinding>();

    /// <summary>
    /// Looks the controller up again whenever the cached one is missing or destroyed, and the
    /// onDestroy handler clears the cache so the next get repeats the lookup.
    /// </summary>
    private SurvivalControl SurvivalControl
    {
        get
        {
            if (!_survivalControl)
            {
                _survivalControl = GlobalTools.GetController<SurvivalControl>();
                if (_survivalControl)
                {
                    _survivalControl.onDestroy += () => { _survivalControl = null; };
                }
            }
            return _survivalControl;
        }
    }

    private GameFlow GameFlow
    {
        get
        {
            if (!_gameFlow || !_gameFlow.gameObject)
            {
                _gameFlow = GlobalTools.GetController<GameFlow>();
                if (_gameFlow)
                {
                    _gameFlow.onDestroy += () => { _gameFlow = null; };
                }
            }
            return _gameFlow;
        }
    }

    private void Awake()
    {
        _exit = false;
    }

    // Use this for initialization
    void Start () 
	{
        RegisterPauseControl();
        _exit = false;

        if (SurvivalControl)
        {
            SurvivalControl.OnDayEndBegin += Control_OnDayEnd;
            SurvivalControl.OnDayStart += Control_OnDayStart;
        }

        // Falls back to any dfInputManager in the scene when none is assigned in the Inspector.
        if (!_inputManager)
        {
            _inputManager = FindObjectOfType<dfInputManager>();
        }
    }

    private void OnDestroy()
    {
        if (SurvivalControl)
        {
            SurvivalControl.OnDayEndBegin -= Control_OnDayEnd;
            SurvivalControl.OnDayStart -= Control_OnDayStart;
        }
    }

    private void Control_OnDayStart()
    {
        _exit = false;
    }

    private void Control_OnDayEnd()
    {
        // Blocks Escape, TogglePause and ExitToMenu until the next day starts.
        _exit = true;
    }

    // Update is called once per frame
    void Update () 
	{
		// Escape toggles only when CanPause has been set, no exit or day end is under way and no
		// circle fade is playing.
		if (_canPause && Input.GetButtonUp("Escape") && !_exit && !CircleFader.IsActive) 
		{
            HandlePause();
        }

        if (_updateSliders)
        {
            _updateSliders = false;
            SetSliderValue("SliderSfx", Settings.Data.VolumeSfx);
            SetSliderValue("SliderMusic", Settings.Data.VolumeMusic);
            SetSliderValue("SliderSensitivity", Settings.Data.ControlModeRotationSensitivity);
        }
    }

    private void SetSliderValue(string sliderName, float value)
    {
        // GameObject.Find returns only active objects, so a slider that is inactive or missing on
        // the first frame keeps its own value and is never retried.
        GameObject sliderObj = GameObject.Find(sliderName);
        if (sliderObj != null)
        {
            dfSlider slider = sliderObj.GetComponent<dfSlider>();
            if (slider != null)
            {
                slider.Value = value;
                // Raises the slider's change notification so anything bound to it picks up the
                // loaded value.
                slider.OnValueChanged();
            }
        }
    }

    private void Initialize()
    {
        if (_pauseGUI != null)
        {
            _eventsCache.Clear();
            _pauseGUI.GetComponents(_eventsCache);

            for (int i = 0; i < _eventsCache.Count; ++i)
            {
                // EventSource must be set before Bind so the binding finds Pause and Unpause on
                // this component; tweens with other names keep their own StartEvent.
                _eventsCache[i].EventSource = this;

                switch (_eventsCache[i].Tween.name)
                {
                    case "Show":
                        _eventsCache[i].StartEvent = "Pause";
                        break;
                    case "Hide":
                        _eventsCache[i].StartEvent = "Unpause";
                        break;
                }
                _eventsCache[i].Bind();
            }
            // Stays false when no pause GUI is assigned, which also silences ButtonClick.
            _initialized = true;
        }
    }

    public void ExitToMenu()
    {
        if (!_exit)
        {
            if (_paused)
            {
                // Unpausing first restores Time.timeScale to 1 and raises Unpause before the fade
                // starts.
                HandlePause();
            }
            // Disabled after the unpause, which enables it again.
            if (_inputManager)
            {
                _inputManager.enabled = false;
            }
            if (GameFlow)
            {
                StartCoroutine(GUIHelper.DoCircleFade(false, 1.0f, 0.0f, false, true, GameFlow.ExitGame, false));
            }
            if (SurvivalControl != null)
            {
                SurvivalControl.ExitToMenu = true;
                SurvivalControl.Exit();
            }
            // Makes later calls here and in HandlePause do nothing.
            _exit = true;
        }
    }

    public void ButtonClick()
    {
        if (_initialized)
        {
            GlobalTools.PlaySound("MenuSelectMinor");
        }
    }

	private void RegisterPauseControl()
	{
        Initialize();
	}

    public void ApplySettings()
    {
        Settings.Data.SetSfxVolume();
        Settings.Data.SetMusicVolume();
        Settings.Data.ApplySettingsManually(false);
    }

    public void TogglePause()
    {
        HandlePause();
    }

    public void TogglePauseOnClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
        HandlePause();
	}

    public void RestartLevel()
    {
        // Unlike ExitToMenu, this leaves _exit unset and the input manager enabled.
        if (_paused)
        {
            HandlePause();
        }
        if (GameFlow != null)
        {
            StartCoroutine(GUIHelper.DoCircleFade(false, 1.0f, 0.0f, false, true, GameFlow.Restart, false));
        }
    }

	private void HandlePause()
	{
        if (!_exit)
        {
            if (_inputManager)
            {
                // Reads the state before it flips, so pausing (false) disables the input manager
                // and unpausing (true) enables it.
                _inputManager.enabled = _paused;
            }
            if (_paused)
            {
                if (Unpause != null) { Unpause(); }
                Time.timeScale = 1;
                _paused = false;
                SoundManager.Instance.PauseToggle();
            }
            else
            {
                if (Pause != null) { Pause(); }
                Time.timeScale = 0;
                _paused = true;
                SoundManager.Instance.PauseToggle();
            }
        }
	}

	public bool Paused
	{
		get{ return _paused;}
	}

	public bool CanPause
	{
		get{ return _canPause;}
		set{ _canPause = value;}
	}

    /// <summary>
    /// These forward to Settings.Data without applying anything; ApplySettings pushes the volumes
    /// and the other settings.
    /// </summary>
    public float VolumeMusic
    {
        get { return Settings.Data.VolumeMusic; }
        set { Settings.Data.VolumeMusic = value; }
    }

    public float VolumeSfx
    {
        get { return Settings.Data.VolumeSfx; }
        set { Settings.Data.VolumeSfx = value; }
    }

    public float Sensitivty
    {
        get { return Settings.Data.ControlModeRotationSensitivity; }
        set { Settings.Data.ControlModeRotationSensitivity = value; }
    }
}
