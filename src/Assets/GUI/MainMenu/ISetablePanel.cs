/*
 * Contract for a menu panel that connects itself to a MenuControl in Set.
 */
namespace Assets.GUI.MainMenu
{
    public interface ISetablePanel
    {
        void Set(MenuControl menuControl);
    }
}
