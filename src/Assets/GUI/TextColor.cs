/*
 * Mirrors a button's pressed and normal tint colors onto its text as the pointer goes down, comes
 * up or leaves, and does nothing while the button is not interactable.
 */
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.GUI
{
    [RequireComponent(typeof(Button))]
    class TextColor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
        IPointerExitHandler
    {
        [SerializeField]
        public Wrapped _text;
        [SerializeField]
        private Button _button;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_button.IsInteractable())
            {
                _text.color = _button.colors.pressedColor;
            }
        }
        
        public void OnPointerUp(PointerEventData eventData)
        {
            if (_button.IsInteractable())
            {
                _text.color = _button.colors.normalColor;
            }
        }

        /// <summary>
        /// Restoring the normal color on exit keeps the text from staying in its pressed color when
        /// the pointer is dragged off before release.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (_button.IsInteractable())
            {
                _text.color = _button.colors.normalColor;
            }
        }
    }
}
