/*
 * A menu panel whose Back button returns to the game-mode menu rather than the main menu.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.GUI;

    internal class GamePanel : MenuPanel
    {
        public override MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return MenuControl.EMenuCurrentView.MENU_GAME_MODE;
            }
        }
    }
}
