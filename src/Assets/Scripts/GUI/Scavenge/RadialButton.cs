/*
 * Works as a hold-to-confirm button. While pressed, a coroutine raises a timer toward _time,
 * updating a radial fill and reporting progress. When released, another coroutine drains the timer
 * at twice the speed. Holding past _time raises the release callback and restarts the level
 * through the pause menu control. Each press or release stops the running coroutine, so only one
 * direction runs, and the timer carries over, so a quick re-press resumes from the partly drained
 * value.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Scavenge {
    public class RadialButton : Button, IPointerDownHandler, IPointerUpHandler {
        [SerializeField]
        public PauseMenuControl _pauseControl;

        [SerializeField]
        public GameFlow _gameFlow;

        [SerializeField]
        public float _time;

        [SerializeField]
        public Image _radialImage;

        [SerializeField]
        public EventSystem _eventSystem;

        /// <summary>
        /// Callbacks start as empty lambdas so they can be invoked without null checks.
        /// </summary>
        public Action<float> onProgress = (progress) => { };
        public Action onMouseDown = () => { };
        public Action onMouseUp = () => { };

        private float CurrentTime { get; set; }

        protected override void Start() {
            CurrentTime = 0;

            if (_radialImage) {
                _radialImage.fillAmount = 0;
            }

            if (!_pauseControl) {
                _pauseControl = FindObjectOfType<PauseMenuControl>();
            }

            if (!_gameFlow) {
                _gameFlow = FindObjectOfType<GameFlow>();
            }
            base.Start();
        }
        
        public override void OnPointerDown(PointerEventData eventData) {
            StopAllCoroutines();
            StartCoroutine(PointerDown());
            onMouseDown();
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData) {
            StopAllCoroutines();
            StartCoroutine(PointerUp());
            onMouseUp();
            base.OnPointerUp(eventData);
        }

        private IEnumerator PointerDown() {
            // The <= test runs one more step after reaching _time, so progress can slightly exceed
            // 1: with _time 2, CurrentTime 1.99 and a 0.02 frame, it ends at 2.01 and reports
            // 1.005.
            while (CurrentTime <= _time) {
                CurrentTime += Time.deltaTime;
                if (_radialImage) {
                    _radialImage.fillAmount = CurrentTime / _time;
                }
                onProgress(CurrentTime / _time);
                yield return null;
            }
            // Raises the release callback so listeners such as a fade-out react as if the pointer
            // were lifted, before the level restarts.
            onMouseUp();
            _pauseControl.RestartLevel();
        }

        private IEnumerator PointerUp() {
            while (CurrentTime > 0) {
                // Drains at double speed, so a fully charged 2 s timer empties in 1 s; the last
                // step can leave a small negative value and fill.
                CurrentTime -= Time.deltaTime * 2f;
                if (_radialImage) {
                    _radialImage.fillAmount = CurrentTime / _time;
                }
                yield return null;
            }
        }
    }
}
