/*
 * Gives other code read access to an editor-assigned Image on a GameObject that must carry an
 * Image component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI {
    [RequireComponent(typeof(Image))]
    public class Obscurer : MonoBehaviour {
        [SerializeField]
        private Image _image;

        public Image Image {
            get {
                return _image;
            }
        }
    }
}
