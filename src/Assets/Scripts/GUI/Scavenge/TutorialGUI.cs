/*
 * Shifts a tutorial panel sideways with device orientation. Awake records the panel's starting
 * anchored position and subscribes to the static orientation event, and OnDestroy unsubscribes so
 * the event stops calling into a destroyed object.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Utils;


namespace Assets.Scripts.GUI.Scavenge {
    public class TutorialGUI : MonoBehaviour {
        [SerializeField]
        public Wrapped _goalLavel;
        [SerializeField]
        public Wrapped _gmanSubtitles;

        [SerializeField]
        private RectTransform rectTransform;

        private Vector2 StartPosition { get; set; }

        private void Awake() {
            DeviceChange.OnOrientationChange += DeviceChange_OnOrientationChange;
            StartPosition = rectTransform.anchoredPosition;
        }

        private void OnDestroy() {
            DeviceChange.OnOrientationChange -= DeviceChange_OnOrientationChange;
        }

        private void DeviceChange_OnOrientationChange(DeviceOrientation orientation) {
            // Landscape left moves the panel 50 units right of its start, landscape right restores
            // the start, and any other orientation leaves the panel where it is.
            switch (orientation) {
                case DeviceOrientation.LandscapeLeft:
                    rectTransform.anchoredPosition = StartPosition + new Vector2(50, 0);
                    break;
                case DeviceOrientation.LandscapeRight:
                    rectTransform.anchoredPosition = StartPosition;
                    break;
            }
        }
    }
}
