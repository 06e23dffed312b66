/*
 * Forwards drag events from a joystick panel and a rotation panel, plus clicks on this object, to
 * static events so any script can listen without holding a reference to the panels. Awake connects
 * the panels' instance events to the static ones. OnDestroy replaces every static event with an
 * empty delegate, which drops all listeners added while this controller existed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Gameplay.Scavenge.Inputs
{
    internal class InputController : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private JoysticPanel joysticPanel;

        [SerializeField]
        private InputPanel rotationPanel;

        public delegate void Vector2Target(Vector2 target);

        /// <summary>
        /// Each static event starts as an empty delegate so it can be raised without a null check.
        /// The joystick and rotation Drag events pass the pointer's movement since the previous
        /// drag event, while BeginDrag and EndDrag pass the pointer's screen position.
        /// </summary>
        public static event Vector2Target OnJoysticBeginDrag = delegate
        {

        };

        public static event Vector2Target OnJoysticEndDrag = delegate
        {

        };

        public static event Vector2Target OnJoysticDrag = delegate
        {

        };

        public static event Vector2Target OnRotationBeginDrag = delegate
        {

        };

        public static event Vector2Target OnRotationEndDrag = delegate
        {

        };

        public static event Vector2Target OnRotationDrag = delegate
        {

        };

        public static event Action OnClick = delegate
        {

        };

        private bool beginRotation;

        private bool beginJoystic;

        public void Awake()
        {
            // Each lambda reads the static event when it runs, so listeners added or cleared later
            // are still honoured.
            joysticPanel.onDrag += (target) =>
            {
                OnJoysticDrag(target);
            };

            joysticPanel.onBeginDrag += (target) =>
            {
                OnJoysticBeginDrag(target);
            };

            joysticPanel.onEndDrag += (target) =>
            {
                OnJoysticEndDrag(target);
            };

            rotationPanel.onDrag += (target) =>
            {
                OnRotationDrag(target);
            };

            rotationPanel.onBeginDrag += (target) =>
            {
                OnRotationBeginDrag(target);
            };

            rotationPanel.onEndDrag += (target) =>
            {
                OnRotationEndDrag(target);
            };
        }

        public void OnDestroy()
        {
            // Static events outlive this object, so without this reset a later controller would
            // still invoke listeners that belong to destroyed objects.
            OnJoysticBeginDrag = delegate
            {

            };

            OnJoysticEndDrag = delegate
            {

            };

            OnJoysticDrag = delegate
            {

            };

            OnRotationBeginDrag = delegate
            {

            };

            OnRotationEndDrag = delegate
            {

            };

            OnRotationDrag = delegate
            {

            };

            OnClick = delegate
            {

            };
        }

        /// <summary>
        /// Unity's EventSystem calls this when a pointer is pressed and released over this object.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }
    }
}
