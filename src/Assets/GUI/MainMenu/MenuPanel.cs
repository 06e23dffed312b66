/*
 * Base class for menu screens. Show and Hide delegate to the attached SimpleAnimation, and
 * BackView tells the menu which view Back leads to. BackView defaults to the main menu and
 * subclasses override it.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;

    [RequireComponent(typeof(SimpleAnimation))]
    public class MenuPanel : MonoBehaviour, ISimpleAnimationable
    {
        [SerializeField]
        private SimpleAnimation _simpleAnimation;
        public void Show()
        {
            this._simpleAnimation.Show();
        }

        public void Hide()
        {
            this._simpleAnimation.Hide();
        }

        public virtual MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return MenuControl.EMenuCurrentView.MENU;
            }
        }

        public SimpleAnimation SimpleAnimation
        {
            get
            {
                return this._simpleAnimation;
            }
        }
    }
}
