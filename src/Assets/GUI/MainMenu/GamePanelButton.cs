/*
 * A button for one game mode that tells MenuControl which mode was picked. In Start it fills in a
 * missing controller or Button reference, then registers a click listener that passes the button
 * itself to SelectGameType. The title and sprite properties read and write through optional label
 * and image components, and subclasses can replace the game setup.
 */
namespace Assets.GUI.MainMenu
{
    using Assets.Scripts.GUI;

    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class GamePanelButton : MonoBehaviour
    {
        [SerializeField]
        private MenuControl menuControl;
        [SerializeField]
        private Button button;
        [SerializeField]
        public Wrapped gameModeTitleLabel;
        [SerializeField]
        private Image gameModeImage;
        [SerializeField]
        private GameSetup gameSetup;

        public GameSetup GameSetup
        {
            get
            {
                return this.gameSetup;
            }
            protected set
            {
                this.gameSetup = value;
            }
        }

        public string GameModeTitle
        {
            get
            {
                // With no label, the title reads as an empty string and setting it does nothing.
                return this.gameModeTitleLabel ? this.gameModeTitleLabel.text : string.Empty;
            }
            protected set
            {
                if(this.gameModeTitleLabel)
                {
                    this.gameModeTitleLabel.text = value;
                }
            }
        }

        public Sprite GameModeSprite
        {
            get
            {
                return this.gameModeImage ? this.gameModeImage.sprite : null;
            }
            protected set
            {
                if(this.gameModeImage)
                {
                    this.gameModeImage.sprite = value;
                }
            }
        }

        protected Button Button
        {
            get
            {
                return this.button;
            }
            set
            {
                this.button = value;
            }
        }

        protected virtual void Start()
        {
            if(!this.menuControl)
            {
                // FindObjectOfType returns the first active MenuControl it finds in the scene. If
                // there is none, no listener is added.
                this.menuControl = FindObjectOfType<MenuControl>();
            }

            if(!this.button)
            {
                this.button = GetComponent<Button>();
            }

            // Without both references, the button stays unwired and no error is raised.
            if(this.menuControl && this.button)
            {
                this.button.onClick.AddListener(() => menuControl.SelectGameType(this));
            }
        }

        protected virtual void OnDestroy()
        {
            // Removes every listener added to the button from code, including any added by other
            // scripts.
            this.button.onClick.RemoveAllListeners();
        }
    }
}
