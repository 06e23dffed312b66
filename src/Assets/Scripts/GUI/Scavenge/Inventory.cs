/*
 * Gives other code read access to editor-assigned show and hide tweens and to the list of
 * inventory item widgets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.GUI.Scavenge {
    public class Inventory : MonoBehaviour {
        [SerializeField]
        private dfTweenPlayableBase _show;
        [SerializeField]
        private dfTweenPlayableBase _hide;
        [SerializeField]
        private List<InventoryItem> _items;

        public List<InventoryItem> Items {
            get { return _items; }
        }
        public dfTweenPlayableBase Show {
            get { return _show;}
        }
        public dfTweenPlayableBase Hide {
            get { return _hide; }
        }
    }
}
