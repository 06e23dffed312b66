/*
 * Mirrors a RadialButton's hold progress: Start subscribes to the button's callbacks, then it
 * fades in on press, fades out on release, and sets its image's fill amount to each reported
 * progress value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Scavenge {
    public class ProcessIndicator : MonoBehaviour {
        [SerializeField]
        private RadialButton radialButton;
        [SerializeField]
        private Image image;

        [SerializeField]
        private dfTweenPlayableBase fadeIn;
        [SerializeField]
        private dfTweenPlayableBase fadeOut;

        private void Start() {
            radialButton.onMouseDown += onStart;
            radialButton.onMouseUp += onEnd;
            radialButton.onProgress += onProgress;
        }
        
        private void onStart() {
            // Stopping the opposite fade first keeps both tweens from running at once when a press
            // comes during a fade-out.
            fadeOut.Stop();
            fadeIn.Play();
        }

        private void onEnd() {
            fadeIn.Stop();
            fadeOut.Play();
        }

        private void onProgress(float progress) {
            image.fillAmount = progress;
        }
    }
}
