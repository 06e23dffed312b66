/*
 * The static event keeps its handlers in a static delegate. One watcher object polls the
 * orientation every frame and calls the handlers only when the value changes.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Raises OnOrientationChange when Input.deviceOrientation changes. The first subscriber
    /// creates the watching object in the current scene.
    /// </summary>
    public class DeviceChange : MonoBehaviour
    {
        public delegate void OrientationChangeHandler(DeviceOrientation orientation);

        private static OrientationChangeHandler _handlers;
        private static DeviceChange _watcher;
        private DeviceOrientation _orientation;

        public static event OrientationChangeHandler OnOrientationChange
        {
            add
            {
                _handlers += value;
                // Unity's null check is also false for a watcher destroyed with its scene, so the
                // next subscriber creates a new one.
                if (!_watcher)
                {
                    _watcher = new GameObject("DeviceChange").AddComponent<DeviceChange>();
                }
            }
            remove { _handlers -= value; }
        }

        private void Awake()
        {
            // Records the starting orientation so that the first frame reports no change.
            _orientation = Input.deviceOrientation;
        }

        private void Update()
        {
            if (Input.deviceOrientation != _orientation)
            {
                _orientation = Input.deviceOrientation;
                // With every handler removed, changes are still tracked but nobody is called.
                if (_handlers != null)
                {
                    _handlers(_orientation);
                }
            }
        }
    }
}
