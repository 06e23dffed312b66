/*
 * Declares a two-method contract for GUI elements that can be shown and hidden.
 */
namespace Assets.GUI
{
    public interface ISimpleAnimationable
    {
        void Show();
        void Hide();
    }
}
