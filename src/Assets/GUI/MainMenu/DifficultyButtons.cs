/*
 * Binds the three difficulty buttons to a menu controller and exposes their label texts, which
 * DifficultyPanel recolours to mark the chosen difficulty.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.GUI;

    internal class DifficultyButtons : MonoBehaviour, ISetablePanel
    {
        [SerializeField]
        private Button easyButton;
        [SerializeField]
        private Button normalButton;
        [SerializeField]
        private Button hardButton;

        [SerializeField]
        public Wrapped easyButtonText;
        [SerializeField]
        public Wrapped normalButtonText;
        [SerializeField]
        public Wrapped hardButtonText;

        public Wrapped EasyButtonText
        {
            get
            {
                return this.easyButtonText;
            }
        }

        public Wrapped NormalButtonText
        {
            get
            {
                return this.normalButtonText;
            }
        }

        public Wrapped HardButtonText
        {
            get
            {
                return this.hardButtonText;
            }
        }

        /// <summary>
        /// Adds listeners without removing earlier ones, so calling Set twice makes each click call
        /// SetGameDifficulty twice. Each lambda captures the menuControl passed in.
        /// </summary>
        public void Set(MenuControl menuControl)
        {
            this.easyButton.onClick.AddListener(() => menuControl.SetGameDifficulty(EGameDifficulty.EASY));
            this.normalButton.onClick.AddListener(() => menuControl.SetGameDifficulty(EGameDifficulty.NORMAL));
            this.hardButton.onClick.AddListener(() => menuControl.SetGameDifficulty(EGameDifficulty.HARD));
        }
    }
}
