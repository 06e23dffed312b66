/*
 * Presents one inventory slot. ImageName swaps the image's sprite by atlas name and Opacity sets
 * its alpha, while Awake points the data proxy at a PlayerInventory found in the scene when no
 * data is assigned.
 */
namespace Assets.Scripts.GUI.Scavenge {
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.U2D;

    public class InventoryItem : MonoBehaviour {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private SpriteAtlas _spriteAtlas;
        [SerializeField]
        public dfTweenEventBinding _swapEventsBinding;
        [SerializeField]
        public dfDataObjectProxy _dataObjectProxy;

        void Awake() {
            if(_dataObjectProxy.Data == null) {
                _dataObjectProxy.Data = GameObject.FindObjectOfType<PlayerInventory>();
            }
        }

        public string ImageName {
            get {
                return _image.sprite.name;
            }
            set {
                // An empty name, or one the atlas does not hold, leaves the current sprite in
                // place.
                if(!string.IsNullOrEmpty(value)) {
                    Sprite sprite = _spriteAtlas.GetSprite(value);
                    if(sprite) {
                        _image.sprite = sprite;
                    }
                }
            }
        }

        public float Opacity {
            get {
                return _image.color.a;
            }

            set {
                // Setting opacity also resets the colour to white, so any tint on the image is
                // replaced.
                _image.color = new Color(1, 1, 1, value);
            }
        }
    }
}
