/*
 * Runs the end-of-game screen from the session's conclusion data. Awake hides the main text and
 * marks the session stage as the conclusion. Start calls Initialize, which begins a delayed
 * jingle, fills the two stats columns and picks the ending text from a scenario key and an ending
 * key, and then fades the screen in. Once no circle fade is running, Update turns any key or touch
 * into a call to End. End stops the jingle, fades out and hands control to ExitToMenu. _end keeps
 * Update from calling End again, and _jingle holds the playing sound so End can stop it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GUI;
using Loading;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class ConclusionControl : MonoBehaviour {

	#region Fields
	[SerializeField]
	private TextCollection _texts;

	[SerializeField]
	public Wrapped _text;

    [SerializeField]
    private Image _ted;

	[SerializeField]
	public Wrapped _conclusionLeftLabel;

	[SerializeField]
	public Wrapped _conclusionRightLabel;

	[SerializeField]
	public Wrapped _conclusionLeftValue;

	[SerializeField]
	public Wrapped _conclusionRightValue;

	private AudioSource _jingle = null;

	private bool _end = false;
	#endregion

	#region Methods
	private void Awake() {
		// Alpha zero makes the ending text start fully transparent.
		_text.color = new Color(0,0,0,0);

		// The stage is set only when a session object exists.
		if (GameSessionData.Instance) {
			GameSessionData.Instance.CurrentGameStage = ECurrentGameStage.CONCLUSION;
		}
	}

	private void Start() {
		// Initialize runs before the fade-in starts, so the text and stats are filled before the
		// screen becomes visible.
		Initialize();
		StartCoroutine(GUIHelper.DoCircleFade(true, 1.5f));
	}

	private void Update() {
		// Input is ignored while any circle fade runs, both the opening fade-in and the fade-out
		// started by End.
		if (!CircleFader.IsActive) {
			// The _end check stops a held key or touch from restarting the fade-out on every
			// frame.
			if (Input.anyKey && !_end) {
				End();
			}

			if (Input.touchCount > 0 && !_end) {
				End();
            }
		}
    }

    /// <summary>
    /// Waits 0.75 s, then picks a sound name in priority order: a scavenge game, then an absence
    /// fail, then a won challenge, then the resolution of a normal game. For example, a
    /// reconstruction resolution with the goal achieved and the control characters alive gives
    /// "JinglePeople".
    /// </summary>
    private IEnumerator PlayJingle() {
        yield return new WaitForSeconds(0.75f);

        string soundToPlay = null;

        if (GameSessionData.Instance.Setup.GameType == EGameType.SCAVENGE) {
            soundToPlay = "JingleDeath";
        } else if (GameSessionData.Instance.Conclusion.AbsenceFail) {
            soundToPlay = "JingleAbsence";
        } else if (GameSessionData.Instance.Setup.IsChallengeGame() && GameSessionData.Instance.Conclusion.GoalAchieved) {
            soundToPlay = "JingleArmy";
        } else {
            if (GameSessionData.Instance.Conclusion.ControlCharsAlive) {
                if (GameSessionData.Instance.Conclusion.GoalAchieved) {
                    switch (GameSessionData.Instance.Conclusion.Resolution) {
                        case EGameResolution.ARMY_RESCUE:
                            soundToPlay = "JingleArmy";
                            break;
                        case EGameResolution.RECONSTRUCTION:
                            soundToPlay = "JinglePeople";
                            break;
                        // A raiders resolution with the goal achieved leaves soundToPlay null, so
                        // no jingle plays.
                        case EGameResolution.RAIDERS:
                            break;
                    }
                } else if (GameSessionData.Instance.Conclusion.GoalFailed) {
                    switch (GameSessionData.Instance.Conclusion.Resolution) {
                        case EGameResolution.RAIDERS:
                            soundToPlay = "JingleRaiders";
                            break;
                    }
                } else {
                    soundToPlay = "JingleDeath";
                }
            } else {
                soundToPlay = "JingleDeath";
            }
        }

        // When no name was chosen, _jingle stays null and End skips stopping it.
        if (!string.IsNullOrEmpty(soundToPlay)) {
            _jingle = GlobalTools.PlaySound(soundToPlay);
        }

	}

	#region Metoda / Method

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	private void Initialize() {
		// The coroutine is started first, but its body waits before choosing a sound, so the stats
		// and text below are set before then.
		StartCoroutine(PlayJingle());
		GenerateConclusionStats();
        // The control characters count as alive only when the bunker was reached and the
        // conclusion flag is set.
        bool controlCharsAlive = GameSessionData.Instance.GotToBunker && GameSessionData.Instance.Conclusion.ControlCharsAlive;
        if (_ted != null) {
            // The image is shown only when the control characters are alive and "dad" survived.
            _ted.enabled = controlCharsAlive && GameSessionData.Instance.Conclusion.HasSurvived("dad");
        }

        bool failEnd = GameSessionData.Instance.Conclusion.GoalFailed;
        bool goalEnd = GameSessionData.Instance.Conclusion.GoalAchieved;

        bool stayedAlive = controlCharsAlive && !failEnd;

        if (_text != null) {
			string ending = string.Empty;
			// Ending key priority: "absence", then "win" or "fail" for challenges, otherwise
			// "alive" or "dead".
			if (GameSessionData.Instance.Conclusion.AbsenceFail) {
				ending = "absence";
			} else if (GameSessionData.Instance.Setup.IsChallengeGame()) {
				//check win
				if (GameSessionData.Instance.Setup.GameType == EGameType.CHALLENGE_SURVIVAL) {
					List<string> survived = GameSessionData.Instance.Conclusion.SurvivedChars;
					// In challenge survival this overrides the bunker requirement. For example,
					// survivors ["mom"] with the goal achieved give "win".
					controlCharsAlive = survived.Contains("dad") || survived.Contains("mom");
				}
				ending = controlCharsAlive && goalEnd ? "win" : "fail";
			} else {
				ending = stayedAlive ? "alive" : "dead";
			}
			// "full" stays for SCENARIO, TUTORIAL and any type not listed.
			string scenario = "full";
			switch (GameSessionData.Instance.Setup.GameType) {
				case EGameType.SCAVENGE:
					scenario = "scavenge";
					break;
				case EGameType.SURVIVAL:
					scenario = "survival";
					break;       
				case EGameType.CHALLENGE_SCAVENGE:
				case EGameType.CHALLENGE_SURVIVAL:
					scenario = "challenge";
					break;
				case EGameType.SCENARIO:
				case EGameType.TUTORIAL:
					break;
			}
			// The entry is looked up by both keys, such as "survival" and "dead", and shown in
			// upper case.
			_text.text = _texts.GetParametrisedEntry(entryParameters: new[] { scenario, ending }).ToUpper();
		}
	}

	public void End() {
		// The flag is set first, so Update stops calling End while the fade-out runs.
		_end = true;
		if (_jingle != null) {
			GlobalTools.StopSound(_jingle, false, 1f);
		}
		// Fades out over 1.5 s and passes ExitToMenu as the callback.
		StartCoroutine(GUIHelper.DoCircleFade(false, 1.5f, 0f, false, false, ExitToMenu));
	}

    public void ExitToMenu(bool fadeIn) {
        GameSessionData.Instance.Conclusion.ClearConclusionData();
		Loader.NextLevelName = "main_menu";
		Loader.GoToLoading(false);
	}

    public void GenerateConclusionStats() {
		// All four text fields must be assigned; otherwise the columns are left untouched.
		if (_conclusionLeftLabel != null && _conclusionLeftValue != null && _conclusionRightLabel != null && _conclusionRightValue != null) {
			switch (Settings.Data.CurrentLanguageCode) {
				// For Japanese and Chinese the labels are narrowed to 180 and the values widened
				// to 670. Other languages keep the scene layout.
				case "JA":
				case "ZH":
					_conclusionLeftLabel.rectTransform.sizeDelta = new Vector2(180f, 350f);
					_conclusionRightLabel.rectTransform.sizeDelta = new Vector2(180f, 350f);
					_conclusionLeftLabel.rectTransform.anchoredPosition = new Vector2(150f, 270f);
					_conclusionRightLabel.rectTransform.anchoredPosition = new Vector2(-770f, 270f);

					_conclusionLeftValue.rectTransform.sizeDelta = new Vector2(670f, 350f);
					_conclusionRightValue.rectTransform.sizeDelta = new Vector2(670f, 350f);
					_conclusionLeftValue.rectTransform.anchoredPosition = new Vector2(575f, 270f);
					_conclusionRightValue.rectTransform.anchoredPosition = new Vector2(-370f, 270f);
					break;
			}
			
			// The columns are cleared first because AddRecord appends to them.
			_conclusionLeftLabel.text = string.Empty;
			_conclusionRightLabel.text = string.Empty;
			_conclusionLeftValue.text = string.Empty;
			_conclusionRightValue.text = string.Empty;

			// Stats are written only for survival games. Other game types leave all four columns
			// empty.
			if (GameSessionData.Instance.Setup.IsSurvivalGame()) {
				AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_days_survived"), new object[] { GameSessionData.Instance.Conclusion.DaysSurvived.ToString() }, 0);
				AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_water_consumed"), new object[] { GameSessionData.Instance.Conclusion.WaterConsumed.ToString() }, 0);
				AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_soup_consumed"), new object[] { GameSessionData.Instance.Conclusion.FoodConsumed.ToString() }, 0);
				AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_times_defended_bunker"), new object[] { GameSessionData.Instance.Conclusion.TimesDefendedBunker.ToString() }, 0);

				// Column 1 is the right-hand pair. Raw counts are passed here and string.Format
				// renders them.
				AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_yes_decisions"), new object[] { GameSessionData.Instance.Conclusion.YesCount }, 1);
				AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_no_decisions"), new object[] { GameSessionData.Instance.Conclusion.NoCount }, 1);
				// Successful expeditions fill {0} and the total fills {1}.
				AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_expedition_slash_successful_expedition"), new object[] { GameSessionData.Instance.Conclusion.SuccessfulExpeditions, GameSessionData.Instance.Conclusion.ExpeditionCount }, 1);
				AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_items_brought_back"), new object[] { GameSessionData.Instance.Conclusion.ItemsBroughtBack.ToString() }, 1);
			}
		}
	}

	/// <summary>
	/// Adds the record.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="values">Values.</param>
	private void AddRecord(string title, object[] values, int column) {
		// A record with an empty title or no values adds nothing.
		if (!string.IsNullOrEmpty(title) && values != null && values.Length>0) {
			string line = string.Format(title, values);
			// The text after the last colon and one following character becomes the value. For
			// example, "Days survived: 12" has its colon at index 13, so from is 15, the value is
			// "12" and the label is "Days survived: ".
			int from = line.LastIndexOf(':') + 2;
			string value = line.Substring(from, line.Length - from);
			line = line.Substring(0, from);

			Text labelColumn = null;
			Text valueColumn = null;

			// Column 0 selects the left pair; any other number selects the right pair.
			if (column == 0) {
				labelColumn = _conclusionLeftLabel;
				valueColumn = _conclusionLeftValue;
			} else {
				labelColumn = _conclusionRightLabel;
				valueColumn = _conclusionRightValue;
			}

			// Each record adds one line to both its label and value fields, so their rows stay
			// aligned.
			labelColumn.text += line;
			labelColumn.text += "\n";

			valueColumn.text += value;
			valueColumn.text += "\n";
		}
	}
	#endregion
	
	#endregion
}
