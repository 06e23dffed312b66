/*
 * A UI Text subclass that adds nothing; the menu label fields use it as their type.
 */
namespace Assets.Scripts.GUI
{
    public class Wrapped : UnityEngine.UI.Text
    {
    }
}
