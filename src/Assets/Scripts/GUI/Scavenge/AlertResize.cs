/*
 * On Awake, sets a sprite's height from its width and the UI camera's aspect ratio, or logs both
 * references if either is missing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Scavenge {
    [RequireComponent(typeof(dfSprite))]
    class AlertResize : MonoBehaviour {
        [SerializeField]
        private dfSprite Sprite;        
        [SerializeField]
        private Camera UICamera;

        private void Awake() {
            if (Sprite && UICamera) {
                // Height is width divided by aspect, so a width of 1920 with aspect 16/9 gives
                // 1080.
                Sprite.Height = Sprite.Width / UICamera.aspect;
            }
            else {
                Debug.Log(string.Format("Sprite: [{0}]  Camera: [{1}]", Sprite, UICamera));
            }
        }
    }
}
