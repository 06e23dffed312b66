/*
 * A game-mode selection panel whose Back button leads to the main menu.
 */
namespace Assets.GUI.MainMenu
{
    public class ModePanel : MenuPanel
    {
        public override MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return MenuControl.EMenuCurrentView.MENU;
            } 
        }
    }
}
