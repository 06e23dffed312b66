/*
 * Displays one collected item as an icon in a row. Set stores the item, looks up its icon sprite
 * by name in an atlas, parents the widget and can play a show tween. SetPosition computes the
 * slot's x from its index and the row size, then either snaps there or glides there in a coroutine
 * that smooth-damps the anchored position. Hide plays a hide tween, while Destroy removes the
 * GameObject outright.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;


namespace Assets.Scripts.GUI.Scavenge {
    class CollectItem : MonoBehaviour {
        [SerializeField]
        private RectTransform rectTransform;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private SpriteAtlas _spriteAtlas;
        [SerializeField]
        private dfTweenVector3 _show;
        [SerializeField]
        private dfTweenVector3 _hide;

        Vector3 Velocity = Vector3.zero;

        public Item Item { get; private set; }

        public CollectItem Set(Item item, Transform parent, bool show = true) {
            Item = item;
            _image.sprite = _spriteAtlas.GetSprite(item.IconName);
            // After parenting, the world position is snapped to the parent so the widget starts at
            // the row origin before any layout glide.
            transform.SetParent(parent, false);
            transform.position = parent.position;
            gameObject.name = item.IconName;

            if (show) {
                _show.Play();
            }

            return this;
        }

        public void Destroy() {
            Destroy(gameObject);
        }

        public void Hide() {
            _hide.Play();
        }

        private int Width {
            get { return 90; }
        }

        public void SetPosition(int count, int index, bool animation = true) {
            // Stops any earlier glide so two coroutines never fight over the position.
            StopAllCoroutines();
           
            float arrayCenter = count * 0.5f;
            // With Width 90, count 3 and a rect 90 wide: arrayCenter is 1.5, so index 0 gives 0 -
            // 135 + 45 = -90, index 1 gives 0 and index 2 gives 90, a row centred on x 0; y is
            // kept.
            var newPosition = new Vector2(Width * index - arrayCenter * Width + rectTransform.sizeDelta.x * 0.5f, rectTransform.anchoredPosition.y);

            if (animation) {
                StartCoroutine(SetPosition(newPosition));
            } else {
                rectTransform.anchoredPosition = newPosition;
            }
        }
        
        private IEnumerator SetPosition(Vector2 newPosition) {
            // Resetting the velocity keeps a new glide from inheriting the speed of an interrupted
            // one.
            Velocity = Vector3.zero;
            while (Vector2.Distance(rectTransform.anchoredPosition, newPosition) > 0.1f) {
                // SmoothDamp closes the gap in roughly 0.35 s; the Vector3 result loses its z when
                // assigned back to the Vector2 anchored position, and the loop ends once within
                // 0.1 units.
                rectTransform.anchoredPosition = Vector3.SmoothDamp(rectTransform.anchoredPosition, newPosition, ref Velocity, 0.35f);
                yield return null;
            }
        }
    }
}
