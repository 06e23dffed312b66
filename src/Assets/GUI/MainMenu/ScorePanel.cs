/*
 * Drives a main-menu score panel that lists achievement entries in a scroll view, shows a randomly
 * picked memory image and exposes the record text. LoadAchievemnts is called once per id to create
 * or refresh an entry, and each new entry grows the parent container so the scroll view can reach
 * it. The up and down buttons, wired in Start, run a coroutine that eases the scroll position by
 * one entry's share of the normalized range. IsMoving ignores further clicks until that coroutine
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.GUI.MainMenu
{
    public class ScorePanel : MenuPanel
    {
        [SerializeField]
        public Wrapped _recordText;

        [SerializeField]
        private Image familyMemories;

        [SerializeField]
        private string[] familyMemoriesSpritesNames;

        [SerializeField]
        private SpriteAtlas familyMemoriesSpritesAtlas;

        [SerializeField]
        private RectTransform achievemtnsParent;

        [SerializeField]
        private Achievement _achievementPrefab;

        [SerializeField]
        private Button buttonUp;

        [SerializeField]
        private Button buttonDown;

        [SerializeField]
        private ScrollRect _scrollRect;

        /// <summary>
        /// Velocity state passed by ref to SmoothDamp; as a field, it carries over from one scroll
        /// animation to the next.
        /// </summary>
        private float currentVelocity;

        /// <summary>
        /// Entries keyed by achievement id, so loading a repeated id refreshes the existing entry
        /// instead of creating another.
        /// </summary>
        private Dictionary<int, Achievement> Achievements =
            new Dictionary<int, Achievement>();

        private bool IsMoving { get; set; }

        private float smoothTime = 0.1f;

        private void Start()
        {
            IsMoving = false;
            // Clearing runtime listeners first leaves each button with exactly one code-added
            // click handler.
            buttonDown.onClick.RemoveAllListeners();
            buttonDown.onClick.AddListener(onButtonClickDown);
            buttonUp.onClick.RemoveAllListeners();
            buttonUp.onClick.AddListener(onButtonClickUp);
        }

        void onButtonClickUp()
        {
            if (!IsMoving)
            {
                // One step is 1/(Count-1) of the normalized range: with 5 entries each click moves
                // 0.25, while with 1 entry the step is infinite and MoveScroll clamps the target
                // to 1.
                StartCoroutine(
                    MoveScroll(_scrollRect.verticalNormalizedPosition +
                               1f / (Achievements.Count - 1.0f)));
            }
        }

        void onButtonClickDown()
        {
            if (!IsMoving)
            {
                StartCoroutine(
                    MoveScroll(_scrollRect.verticalNormalizedPosition -
                               1f / (Achievements.Count - 1.0f)));
            }
        }

        /// <summary>
        /// Clamps the target into 0..1, eases toward it each frame until it is within 0.0005, then
        /// snaps exactly to the target so the loop's tolerance leaves no residual offset.
        /// </summary>
        IEnumerator MoveScroll(float newPosition)
        {
            if (newPosition < 0)
            {
                newPosition = 0;
            }
            else if (newPosition > 1)
            {
                newPosition = 1;
            }

            IsMoving = true;
            while (Mathf.Abs(_scrollRect.verticalNormalizedPosition -
                             newPosition) > 0.0005f)
            {
                _scrollRect.verticalNormalizedPosition =
                    Mathf.SmoothDamp(_scrollRect.verticalNormalizedPosition,
                        newPosition,
                        ref currentVelocity, smoothTime);
                yield return null;
            }

            _scrollRect.verticalNormalizedPosition = newPosition;
            IsMoving = false;
        }


        public Wrapped RecordText
        {
            get { return _recordText; }
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so with 3 names the index is 0, 1
        /// or 2; a null or empty list leaves the current sprite unchanged.
        /// </summary>
        public void ChooseMemory()
        {
            if (familyMemoriesSpritesNames != null
                && familyMemoriesSpritesNames.Length > 0)
            {
                var index = Random.Range(0, familyMemoriesSpritesNames.Length);
                familyMemories.sprite =
                    familyMemoriesSpritesAtlas.GetSprite(
                        familyMemoriesSpritesNames[index]);
            }
        }

        public void SetAchievemntPosition(Vector3 position)
        {
            achievemtnsParent.anchoredPosition = position;
        }


        /// <summary>
        /// Entries with an empty name or description are skipped entirely; locked achievements get
        /// the "achiev_blocked" image instead of their own.
        /// </summary>
        public void LoadAchievemnts(int id)
        {
            string achievementStringID;
            string achievementName;
            string achievementDescription;
            string achievementImagePath;
            string achievementRewardText;
            Settings.Data.PlayerProfile.GetAchievementData(id, true,
                out achievementStringID,
                out achievementName,
                out achievementDescription,
                out achievementImagePath,
                out achievementRewardText);
            if (!string.IsNullOrEmpty(achievementName) &&
                !string.IsNullOrEmpty(achievementDescription))
            {
                // Refreshing an existing entry leaves the container size alone, so only the first
                // load of an id adds height.
                if (Achievements.ContainsKey(id))
                {
                    if (Settings.Data.PlayerProfile.IsAchievementUnlocked(
                        achievementStringID))
                    {
                        Achievements[id].Set(achievementName,
                            achievementDescription,
                            achievemtnsParent, achievementImagePath);
                    }
                    else
                    {
                        Achievements[id].Set(achievementName,
                            achievementDescription,
                            achievemtnsParent, "achiev_blocked");
                    }
                }
                else
                {
                    if (Settings.Data.PlayerProfile.IsAchievementUnlocked(
                        achievementStringID))
                    {
                        Achievements.Add(id,
                            Instantiate(_achievementPrefab)
                                .Set(achievementName,
                                    achievementDescription,
                                    achievemtnsParent, achievementImagePath));
                    }
                    else
                    {
                        Achievements.Add(id,
                            Instantiate(_achievementPrefab)
                                .Set(achievementName,
                                    achievementDescription,
                                    achievemtnsParent, "achiev_blocked"));
                    }

                    // Each new entry adds its own height plus 10 units of spacing; for example, a
                    // 100-high entry grows the container by 110.
                    achievemtnsParent.sizeDelta += new Vector2(0,
                        Achievements[id].RectTransform.sizeDelta.y + 10);
                }
            }
        }

        public override MenuControl.EMenuCurrentView BackView
        {
            get { return MenuControl.EMenuCurrentView.MENU; }
        }
    }
}
