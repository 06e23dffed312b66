/*
 * Gives other code read access to the editor-assigned tween bindings for the full label and the
 * no-room message.
 */
using UnityEngine;

namespace Assets.Scripts.GUI.Scavenge {
    public class Main : MonoBehaviour {
        [SerializeField]
        private dfTweenEventBinding _fullLabelTween;
        [SerializeField]
        private dfTweenEventBinding _noRoomTween;

        public dfTweenEventBinding FullLabelTween {
            get { return _fullLabelTween; }
        }

        public dfTweenEventBinding NoRoomTween {
            get { return _noRoomTween; }
        }
    }
}
