/*
 * The difficulty selection screen shown before a game starts. It displays the chosen mode's title,
 * description and picture, shows the statistics panel that matches the game type, and marks the
 * selected difficulty. Set(MenuControl) wires the difficulty and start buttons to the controller,
 * SetActive switches the panels for a game type, and SetDifficultyButtonsColor highlights the
 * pick. The Back target can be changed at runtime through SetBackView.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.GUI;

    internal class DifficultyPanel : MenuPanel, ISetablePanel, ILanguageCustomizabe
    {
        [SerializeField]
        public Wrapped _gameModeTitleLabel;
        [SerializeField]
        private Image _gameModeImg;

        [SerializeField]
        private DifficultyButtons _difficultyButtons;
        
        [SerializeField]
        public Wrapped _gameModeDescriptionLabel;

        [SerializeField]
        private DifficultyDataPanel _difficultyDataPanelFull;
        [SerializeField]
        private DifficultyDataPanel _difficultyDataPanelScavenge;
        [SerializeField]
        private DifficultyDataPanel _difficultyDataPanelSurvival;

        [SerializeField]
        private ChallengeDifficultyDataPanel _difficultyDataPanelScavengeChallenge;
        [SerializeField]
        private ChallengeDifficultyDataPanel _difficultyDataPanelSurvivalChallenge;

        [SerializeField]
        private Button _startButton;
        [SerializeField]
        private Button _backButton;

        public Wrapped GameModeTitleLabel
        {
            get
            {
                return this._gameModeTitleLabel;
            }
        }

        public Image GameModeImg
        {
            get
            {
                return this._gameModeImg;
            }
        }

        public DifficultyButtons DifficultyButtons
        {
            get
            {
                return this._difficultyButtons;
            }
        }

        public Wrapped GameModeDescriptionLabel
        {
            get
            {
                return this._gameModeDescriptionLabel;
            }
        }

        public DifficultyDataPanel DifficultyDataPanelFull
        {
            get
            {
                return this._difficultyDataPanelFull;
            }
        }

        public DifficultyDataPanel DifficultyDataPanelScavenge
        {
            get
            {
                return this._difficultyDataPanelScavenge;
            }
        }

        public DifficultyDataPanel DifficultyDataPanelSurvival
        {
            get
            {
                return this._difficultyDataPanelSurvival;
            }
        }

        /// <summary>
        /// Only the description's resizeTextMaxSize changes per language code. RU gets 40, JA gets
        /// 37, and anything else, including null, gets 35.
        /// </summary>
        public void LanguageCustomize(string currentLaunguage)
        {
            switch (currentLaunguage)
            {
                case "RU":
                    this._gameModeDescriptionLabel.resizeTextMaxSize = 40;
                    break;
                case "JA":
                    this._gameModeDescriptionLabel.resizeTextMaxSize = 37;
                    break;
                default:
                    this._gameModeDescriptionLabel.resizeTextMaxSize = 35;
                    break;
            }
        }


        public ChallengeDifficultyDataPanel DifficultyDataPanelSurvivalChallenge
        {
            get
            {
                return this._difficultyDataPanelSurvivalChallenge;
            }
        }


        public ChallengeDifficultyDataPanel DifficultyDataPanelScavengeChallenge
        {
            get
            {
                return this._difficultyDataPanelScavengeChallenge;
            }
        }

        public override MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return this._backView;
            }
        }

        /// <summary>
        /// Defaults to the game-mode menu until SetBackView changes it.
        /// </summary>
        private MenuControl.EMenuCurrentView _backView = MenuControl.EMenuCurrentView.MENU_GAME_MODE;
        /// <summary>
        /// The int is cast without a range check, so a number with no named view still becomes the
        /// back target.
        /// </summary>
        public void SetBackView(int backView)
        {
            this._backView = (MenuControl.EMenuCurrentView)backView;
        }

        /// <summary>
        /// Adds listeners on each call, so calling it more than once makes one click on the start
        /// button call StartGame more than once.
        /// </summary>
        public void Set(MenuControl menuControl)
        {
            this.DifficultyButtons.Set(menuControl);
            this._startButton.onClick.AddListener(() => menuControl.StartGame());
        }

        /// <summary>
        /// Writes straight through the label and image properties; nothing is cached.
        /// </summary>
        public void Set(string modeNameLabel, string gameModeDsc, Sprite gameModeImg)
        {
            this.GameModeTitleLabel.text = modeNameLabel;
            this.GameModeDescriptionLabel.text = gameModeDsc;
            this.GameModeImg.sprite = gameModeImg;
        }

        public void SetActive(EGameType gameType)
        {
            // Clears GameSessionData.Instance.ToLoad before switching panels, so opening this
            // screen for any game type resets that flag.
            GameSessionData.Instance.ToLoad = false;

            // At most one data panel is shown. Full, scavenge and survival use the plain panels,
            // the two challenge types use the challenge panels, and any other type, such as
            // tutorial, shows none.
            this.DifficultyDataPanelFull.gameObject.SetActive(gameType == EGameType.FULL);
            this.DifficultyDataPanelScavenge.gameObject.SetActive(gameType == EGameType.SCAVENGE);
            this.DifficultyDataPanelSurvival.gameObject.SetActive(gameType == EGameType.SURVIVAL);
            // The difficulty buttons are hidden for tutorial and for both challenge types.
            this.DifficultyButtons.gameObject.SetActive(gameType != EGameType.TUTORIAL && gameType != EGameType.CHALLENGE_SCAVENGE && gameType != EGameType.CHALLENGE_SURVIVAL);

            this.DifficultyDataPanelScavengeChallenge.gameObject.SetActive(gameType == EGameType.CHALLENGE_SCAVENGE);
            this.DifficultyDataPanelSurvivalChallenge.gameObject.SetActive(gameType == EGameType.CHALLENGE_SURVIVAL);
        }

        /// <summary>
        /// Colours the chosen button red and the other two black, then returns a lowercase key for
        /// the difficulty; for example, HARD gives "hard". Any other value changes no colours and
        /// returns an empty string.
        /// </summary>
        public string SetDifficultyButtonsColor(EGameDifficulty difficulty)
        {
            switch(difficulty)
            {
                case EGameDifficulty.EASY:
                    this.DifficultyButtons.EasyButtonText.color = Color.red;
                    this.DifficultyButtons.NormalButtonText.color = Color.black;
                    this.DifficultyButtons.HardButtonText.color = Color.black;
                    return "easy";
                case EGameDifficulty.NORMAL:
                    this.DifficultyButtons.NormalButtonText.color = Color.red;
                    this.DifficultyButtons.EasyButtonText.color = Color.black;
                    this.DifficultyButtons.HardButtonText.color = Color.black;
                    return "normal";
                case EGameDifficulty.HARD:
                    this.DifficultyButtons.HardButtonText.color = Color.red;
                    this.DifficultyButtons.NormalButtonText.color = Color.black;
                    this.DifficultyButtons.EasyButtonText.color = Color.black;
                    return "hard";
            }

            return string.Empty;
        }
    }
}
