/*
 * Moves an on-screen stick by summing drag deltas into a target offset, which resets to zero
 * whenever a drag begins or ends. Each frame, Update clamps the target to the radius and eases the
 * stick toward it with SmoothDamp, so the stick glides back to centre after release.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Scavenge.Inputs
{
    internal class JoysticPanel : InputPanel
    {
        [SerializeField]
        private RectTransform joystics;

        [SerializeField]
        private RectTransform stick;

        [SerializeField]
        private float radius = 200;

        [SerializeField]
        private float smoothTime = 0.1f;

        private Vector2 Target { get; set; }

        private Vector2 Velocity = Vector2.zero;

        public void Awake()
        {
            onDrag += JoysticPanel_onDrag;

            onBeginDrag += JoysticPanel_onBeginDrag;

            onEndDrag += JoysticPanel_onEndDrag;

            Target = Vector2.zero;
        }

        private void JoysticPanel_onEndDrag(Vector2 target)
        {
            Target = Vector2.zero;
        }

        private void JoysticPanel_onBeginDrag(Vector2 target)
        {
            Target = Vector2.zero;
        }

        private void JoysticPanel_onDrag(Vector2 target)
        {
            Target += target;
        }

        private void Update()
        {
            // With radius 200, deltas of (150,0) and then (150,0) sum to (300,0), which is clamped
            // to (200,0). Because the clamped value is stored, dragging back moves the stick off
            // the edge at once.
            Target = Vector2.ClampMagnitude(Target, radius);

            stick.anchoredPosition = Vector2.SmoothDamp(stick.anchoredPosition, Target, ref Velocity, smoothTime, float.MaxValue, Time.deltaTime);
        }
    }
}
