/*
 * Shows or hides a loading indicator by activating or deactivating its whole GameObject, and holds
 * editor-assigned image and text references.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI {
    [RequireComponent(typeof(Image))]
    public class LoadingIcon : MonoBehaviour {
        [SerializeField]
        private Image _image;
        [SerializeField]
        public Wrapped _text;

        public void SetVisible(bool visible) {
            gameObject.SetActive(visible);
        }
    }
}
