/*
 * Shows a challenge's required items, its reward text and its reward images. SetImages fills a
 * fixed set of image slots in order. A slot that has a matching name is shown with the sprite
 * loaded from Resources under that name, and any slot left over is hidden.
 */
namespace Assets.GUI.MainMenu
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.GUI;

    public class ChallengeDifficultyDataPanel : MonoBehaviour
    {
        [SerializeField]
        private List<Image> _itemImages = new List<Image>();
        [SerializeField]
        public Wrapped _rewardLabel;
        [SerializeField]
        private List<Image> _rewardImages = new List<Image>();

        public void SetChallenge(List<string> items, string rewardText, List<string> rewardTargets)
        {
            SetImages(_itemImages, items);
            _rewardLabel.text = rewardText;
            SetImages(_rewardImages, rewardTargets);
        }

        private static void SetImages(List<Image> images, List<string> names)
        {
            // Example: with 4 slots and 2 names, slots 0 and 1 are shown and slots 2 and 3 are
            // hidden; names past the slot count are ignored.
            for (int i = 0; i < images.Count; i++)
            {
                images[i].gameObject.SetActive(i < names.Count);
                if (i < names.Count)
                {
                    images[i].sprite = Resources.Load<Sprite>(names[i]);
                }
            }
        }
    }
}
