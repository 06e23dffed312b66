/*
 * A credits menu panel that exposes its credits text and a second shadow text layer through
 * read-only properties, so other code can fill them in. Back leads to the main menu.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;

    using Assets.Scripts.GUI;

    public class CreditsPanel : MenuPanel
    {
        [SerializeField]
        public Wrapped _creditsText;

        [SerializeField]
        public Wrapped _creditsTextShadow;

        public Wrapped CreaditsText
        {
            get
            {
                return this._creditsText;
            }
        }

        public Wrapped CreaditsTextShadow
        {
            get
            {
                return this._creditsTextShadow;
            }
        }

        public override MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return MenuControl.EMenuCurrentView.MENU;
            }
        }
    }
}
