/*
 * Keeps an ordered list of spawned collect-item widgets under this transform and lays them out as
 * a centred row. AddItem instantiates a widget from the prefab and appends it, and RemoveItem
 * takes out the first widget holding the given item and hides or destroys it. Both can then
 * reposition every widget from its index and the list count. The list is created in Awake, so
 * adding or removing needs Awake to have run first.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts.GUI.Scavenge {
    class CollectGUI : MonoBehaviour {
        [SerializeField]
        private CollectItem _collectItemPrefab;

        private List<CollectItem> CollectItems { get; set; }

        /// <summary>
        /// Returns null instead of throwing for an out-of-range index or before Awake has created
        /// the list.
        /// </summary>
        public CollectItem this[int i] {
            get {
                if (CollectItems == null || i < 0 || i >= CollectItems.Count) {
                    return null;
                }
                return CollectItems[i];
            }
        }

        private void Awake() {
            CollectItems = new List<CollectItem>();
        }

        public void SetActive(bool active) {
            gameObject.SetActive(active);
        }

        public void AddItem(Item item, bool show = true, bool setItemsPosition = true) {
            CollectItems.Add(Instantiate(_collectItemPrefab).Set(item, transform, show));
            if (setItemsPosition) {
                SetItemPosition();
            }
        }

        public void SetItemPosition(bool animation = true) {
            for (int i = 0; i < CollectItems.Count; i++) {
                CollectItems[i].SetPosition(CollectItems.Count, i, animation);
            }
        }

        public void RemoveItem(Item item, bool hide = true, bool setItemsPosition = true) {
            // Only the first widget holding this item is removed; if none matches, nothing is
            // removed, but the row is still repositioned when requested.
            var currentItem = CollectItems.Find(x => x.Item == item);
            if (currentItem) {
                CollectItems.Remove(currentItem);

                if (hide) {
                    currentItem.Hide();
                }
                else {
                    currentItem.Destroy();
                }
            }

            if (setItemsPosition) {
                SetItemPosition();
            }
        }
    }
}
