/*
 * A panel that opens the game's store listing for rating through Application.OpenURL, with Back
 * leading to the main menu.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;

    public class RatePanel : MenuPanel
    {
        public override MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return MenuControl.EMenuCurrentView.MENU;
            }
        }

        public void Rate()
        {
            Application.OpenURL("market://details?id=com.ralrolix.game60seconds");
        }
    }
}
