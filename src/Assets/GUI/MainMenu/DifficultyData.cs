/*
 * Holds the label text and value text of one difficulty statistic row. DifficultyDataPanel looks
 * rows up by their object name.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;

    using Assets.Scripts.GUI;

    internal class DifficultyData : MonoBehaviour
    {
        [SerializeField]
        public Wrapped label;
        [SerializeField]
        public Wrapped value;

        public Wrapped Label
        {
            get
            {
                return this.label;
            }
        }

        public Wrapped Value
        {
            get
            {
                return this.value;
            }
        }
    }
}
