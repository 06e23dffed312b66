/*
 * Fills one achievement entry: Set writes both text labels, loads the icon sprite from Resources
 * by path, attaches the entry under the given parent and returns itself so a caller can chain
 * calls.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.GUI;

    [RequireComponent(typeof(RectTransform))]
    public class Achievement : MonoBehaviour
    {
        [SerializeField]
        public Wrapped _nameLabel;
        [SerializeField]
        public Wrapped _descriptionLabel;
        [SerializeField]
        private Image _image;

        /// <summary>
        /// Looked up on each read; RequireComponent makes sure the component exists.
        /// </summary>
        public RectTransform RectTransform
        {
            get
            {
                return GetComponent<RectTransform>();
            }
        }

        public Achievement Set(string name, string description, RectTransform parent, string imagePath)
        {
            _nameLabel.text = name;
            _descriptionLabel.text = description;
            _image.sprite = Resources.Load<Sprite>(imagePath);
            // With false, the entry keeps its local position, rotation and scale under the new
            // parent.
            transform.SetParent(parent, false);
            return this;
        }
    }
}
