/*
 * An info panel that exposes a description label and two consent toggles for other code to read
 * and set. Back keeps MenuPanel's default and leads to the main menu.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;
    using UnityEngine.UI;

    using Wrapped = Assets.Scripts.GUI.Wrapped;

    public class ExtraInfoPanel : MenuPanel
    {
        [SerializeField]
        public Wrapped _descriptionLabel;

        [SerializeField]
        private Toggle _toggleConsent1;

        [SerializeField]
        private Toggle _toggleConsent2;

        public Wrapped DescriptionLabel
        {
            get
            {
                return this._descriptionLabel;
            }
        }

        public Toggle ToggleConsent1
        {
            get
            {
                return this._toggleConsent1;
            }
        }

        public Toggle ToggleConsent2
        {
            get
            {
                return this._toggleConsent2;
            }
        }
    }
}
