/*
 * Turns Unity drag callbacks on a UI object into three instance events. Begin and end pass the
 * pointer's screen position, while each drag step passes only the movement since the previous
 * step. Empty default delegates let the events fire even when nothing has subscribed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Gameplay.Scavenge.Inputs
{
    internal class InputPanel : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public event Vector2Target onBeginDrag = delegate
        {

        };

        public event Vector2Target onEndDrag = delegate
        {

        };

        public event Vector2Target onDrag = delegate
        {

        };

        public delegate void Vector2Target(Vector2 target);

        public void OnBeginDrag(PointerEventData eventData)
        {
            onBeginDrag(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            onDrag(eventData.delta);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            onEndDrag(eventData.position);
        }
    }
}
