/*
 * Wires the main menu's button panel to MenuControl. Set subscribes this panel's Hide and Show,
 * and the ExtraInfoPanel's Show and Hide, to the controller's events. It sends each game reset
 * back to the list view of that mode. It also keeps the continue button's interactable state in
 * step with whether a saved game can be loaded.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ButtonPanel : MenuPanel, ISetablePanel, ILanguageCustomizabe
    {
        [SerializeField]
        private Button _continueButton;

        /// <summary>
        /// From this panel, going back leads to no other view.
        /// </summary>
        public override MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return MenuControl.EMenuCurrentView.NONE;
            }
        }

        public void Set(MenuControl menuControl)
        {
            menuControl.HideButtons += Hide;
            menuControl.ShowButtons += Show;
            // A reset goes back to the list the setup was chosen from.
            menuControl.ResetClassicGame += () => menuControl.SetCurrnetMenuPanel((int)MenuControl.EMenuCurrentView.MENU_CLASSIC_MODE);
            menuControl.ResetChallengeGame += () => menuControl.SetCurrnetMenuPanel((int)MenuControl.EMenuCurrentView.Menu_CHALLENGE_MODE);
            // Takes the first active ExtraInfoPanel found in the scene.
            ExtraInfoPanel extraInfo = FindObjectOfType<ExtraInfoPanel>();
            menuControl.ShowExtraInfo += extraInfo.Show;
            menuControl.HideExtraInfo += extraInfo.Hide;

            // The state is applied once now, and the callback registered below covers later
            // changes.
            SetContinue(menuControl.ContinueEnabled);
            menuControl.AddOnCanBeLoaded(SetContinue);
        }

        public void LanguageCustomize(string currentLaunguage)
        {
        }

        // The session outlives the menu, so a destroyed button is skipped.
        private void SetContinue(bool canBeLoaded)
        {
            if (_continueButton)
            {
                _continueButton.interactable = canBeLoaded;
            }
        }
    }
}
