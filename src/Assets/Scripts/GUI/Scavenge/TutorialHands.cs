/*
 * Shows and hides a tutorial hint through tweens, tracks the state in IsShow, and in Start wires
 * the OK button to Hide.
 */
namespace Assets.Scripts.GUI.Scavenge {
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialHands : MonoBehaviour {
        [SerializeField]
        private dfTweenPlayableBase _show;
        [SerializeField]
        private dfTweenPlayableBase _hide;
        [SerializeField]
        private Button okButton;

        /// <summary>
        /// IsShow changes as soon as a tween starts, not when it finishes.
        /// </summary>
        public bool IsShow { get; set; }

        private void Start() {
            okButton.onClick.AddListener(Hide);
            IsShow = false;
        }

        public void Hide() {
            _hide.Play();
            IsShow = false;
        }

        public void Show() {
            _show.Play();
            IsShow = true;
        }
    }
}
