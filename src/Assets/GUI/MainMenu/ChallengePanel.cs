/*
 * Shows the challenge setups as a paged grid of slots and lets the player sort them and page
 * through them. A caller passes the list to Set, then calls one of the Populate methods. Each
 * Populate call records the sort, reorders that shared list in place and fills the slots from
 * _challengeFirstSlotIndex. It skips entries that are null, disabled, newer than
 * Settings.VersionId, or of the wrong type for a scavenge or survival sort. The walk leaves
 * _challengeLastSlotIndex just past the last entry it showed, and NextChallenges, PrevChallenges
 * and the scroll-button properties read it to move between pages.
 */
namespace Assets.GUI.MainMenu
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.UI;
    using UnityEngine;

    public class ChallengePanel : MenuPanel
    {
        [SerializeField]
        private Button _scoreButton;
        [SerializeField]
        private Button _prevButtom;
        [SerializeField]
        private Button _nextButton;
        [SerializeField]
        private List<ChallengeGamePanelButton> _buttons;
        [SerializeField]
        private Transform _buttonsParent;

        /// <summary>
        /// Set stores only the reference, so this is the caller's own list, and every Order method
        /// sorts that same list in place.
        /// </summary>
        private List<GameSetup> _challenges = new List<GameSetup>();
        /// <summary>
        /// Index into _challenges of the first entry on the current page. It stays put when the
        /// sort changes; only paging moves it.
        /// </summary>
        private int _challengeFirstSlotIndex;
        /// <summary>
        /// One past the last entry shown by the latest PopulateChallenges call, or the list count
        /// when the walk ran off the end. NextChallenges starts the next page here.
        /// </summary>
        private int _challengeLastSlotIndex;
        /// <summary>
        /// Sort used by the last populate call. Paging reuses it, and IsListed filters by it.
        /// </summary>
        private EChallengeSort _challengeSort;

        private const string CHALLENGE_RECORD_DATE_STR = "{0}";
        /// <summary>
        /// Filled with the record value and a localized unit word in GetRecordTimeText.
        /// </summary>
        private const string CHALLENGE_RECORD_TIME_STR = "{0} {1}";

        /// <summary>
        /// Slots per page. The Populate methods pass it as the count, and PrevChallenges uses it as
        /// the page size when stepping back.
        /// </summary>
        private const int CHALLENGE_SLOT_COUNT = 12;
        private const int CHALLENGE_DEAFULT_FIRST_SLOT_INDEX = 0;

        public List<ChallengeGamePanelButton> Buttons
        {
            get
            {
                return this._buttons;
            }
        }

        private void Start()
        {
            // The polling coroutine runs until the social service reports authentication.
            // OnDestroy stops it if the panel is destroyed first.
            StartCoroutine(this.EnableScoreButton());
        }

        private void OnDestroy()
        {
            this.StopAllCoroutines();
        }

        /// <summary>
        /// Polls once a second, so the score button can lag authentication by up to a second. The
        /// coroutine ends once the button is enabled.
        /// </summary>
        IEnumerator EnableScoreButton()
        {
            while (!SocialFacade.IsAuthenticated())
            {
                yield return new WaitForSeconds(1.0f);
            }
            _scoreButton.interactable = true;
        }

        /// <summary>
        /// Only stores the reference. The slots keep their old contents until a Populate method
        /// runs, and the page offset is not reset.
        /// </summary>
        public void Set(List<GameSetup> challenges)
        {
            this._challenges = challenges;
        }

        /// <summary>
        /// NONE leaves the list as it is, so a populate with NONE shows whatever order the last
        /// sort left behind.
        /// </summary>
        private void OrderChallenges(List<GameSetup> challenges, EChallengeSort sort)
        {
            switch(sort)
            {
                case EChallengeSort.NONE:
                    break;
                case EChallengeSort.COMPLETED:
                    OrderChallengesByFinished(challenges);
                    break;
                case EChallengeSort.UNCOMPLETED:
                    OrderChallengesByUnfinished(challenges);
                    break;
                case EChallengeSort.NEWEST:
                    OrderChallengesByNewest(challenges);
                    break;
                case EChallengeSort.ALPHABETICAL:
                    OrderChallengesByAlphabet(challenges);
                    break;
                case EChallengeSort.SCAVENGE:
                    OrderChallengesByScavenge(challenges);
                    break;
                case EChallengeSort.SURVIVAL:
                    OrderChallengesBySurvival(challenges);
                    break;
            }
        }

        public void PopulateChallengesFinished()
        {
            // Every public Populate method keeps the current page offset. Switching the sort on a
            // later page therefore shows that same page of the newly ordered list.
            PopulateChallenges(_challenges, EChallengeSort.COMPLETED, _challengeFirstSlotIndex, CHALLENGE_SLOT_COUNT);
        }

        private void OrderChallengesByFinished(List<GameSetup> challenges = null)
        {
            if(challenges == null)
            {
                challenges = _challenges;
            }

            // Ranks enabled entries before disabled ones, completed before uncompleted among the
            // enabled, and then by localized name. The profile lookup runs on every comparison,
            // not once per entry.
            challenges.Sort((x, y) =>
            {
                if(x.Enabled && y.Enabled)
                {
                    var x_finished = Settings.Data.PlayerProfile.WasChallengeCompleted(x.name);
                    var y_finished = Settings.Data.PlayerProfile.WasChallengeCompleted(y.name);

                    if(x_finished && !y_finished)
                    {
                        return -1;
                    }
                    else if(!x_finished && y_finished)
                    {
                        return 1;
                    }
                    else
                    {
                        return CompareChallengeNames(x, y);
                    }
                }
                else if(x.Enabled && !y.Enabled)
                {
                    return -1;
                }
                else if(!x.Enabled && y.Enabled)
                {
                    return 1;
                }
                else
                {
                    return CompareChallengeNames(x, y);
                }
            });
        }

        public void PopulateChallengesUnfinished()
        {
            PopulateChallenges(_challenges, EChallengeSort.UNCOMPLETED, _challengeFirstSlotIndex, CHALLENGE_SLOT_COUNT);
        }

        private void OrderChallengesByUnfinished(List<GameSetup> challenges = null)
        {
            if(challenges == null)
            {
                challenges = _challenges;
            }

            // Same shape as OrderChallengesByFinished with the completion test reversed, so
            // uncompleted enabled entries come first.
            challenges.Sort((x, y) =>
            {
                if(x.Enabled && y.Enabled)
                {
                    var x_finished = Settings.Data.PlayerProfile.WasChallengeCompleted(x.name);
                    var y_finished = Settings.Data.PlayerProfile.WasChallengeCompleted(y.name);

                    if(!x_finished && y_finished)
                    {
                        return -1;
                    }
                    else if(x_finished && !y_finished)
                    {
                        return 1;
                    }
                    else
                    {
                        return CompareChallengeNames(x, y);
                    }
                }
                else if(x.Enabled && !y.Enabled)
                {
                    return -1;
                }
                else if(!x.Enabled && y.Enabled)
                {
                    return 1;
                }
                else
                {
                    return CompareChallengeNames(x, y);
                }
            });
        }

        public void PopulateChallengesNewest()
        {
            PopulateChallenges(_challenges, EChallengeSort.NEWEST, _challengeFirstSlotIndex, CHALLENGE_SLOT_COUNT);
        }

        private void OrderChallengesByNewest(List<GameSetup> challenges = null)
        {
            if(challenges == null)
            {
                challenges = _challenges;
            }

            challenges.Sort((x, y) =>
            {
                if(x.Enabled && y.Enabled)
                {
                    // A higher Version counts as newer and sorts first, and equal versions fall
                    // back to the localized name. For example, versions 3, 1, 3 order as the two
                    // 3s by name, then the 1.
                    if(x.Version > y.Version)
                    {
                        return -1;
                    }
                    else if(y.Version > x.Version)
                    {
                        return 1;
                    }
                    else
                    {
                        return CompareChallengeNames(x, y);
                    }
                }
                else if(x.Enabled && !y.Enabled)
                {
                    return -1;
                }
                else if(!x.Enabled && y.Enabled)
                {
                    return 1;
                }
                else
                {
                    return CompareChallengeNames(x, y);
                }
            });
        }

        public void PopulateChallengesAlphabetical()
        {
            PopulateChallenges(_challenges, EChallengeSort.ALPHABETICAL, _challengeFirstSlotIndex, CHALLENGE_SLOT_COUNT);
        }

        private void OrderChallengesByAlphabet(List<GameSetup> challenges = null)
        {
            if(challenges == null)
            {
                challenges = _challenges;
            }

            // Disabled entries sink to the end, and enabled ones are ordered only by localized
            // name.
            challenges.Sort((x, y) =>
            {
                if(x.Enabled && y.Enabled)
                {
                    return CompareChallengeNames(x, y);
                }
                else if(x.Enabled && !y.Enabled)
                {
                    return -1;
                }
                else if(!x.Enabled && y.Enabled)
                {
                    return 1;
                }
                else
                {
                    return CompareChallengeNames(x, y);
                }
            });
        }

        /// <summary>
        /// Compares localized display names with string.CompareTo, which uses the current culture,
        /// so the order follows the player's language rather than the setup keys. It repeats the
        /// enabled-first rule, so it ranks correctly even when called on its own.
        /// </summary>
        private static int CompareChallengeNames(GameSetup x, GameSetup y)
        {
            var xStr = Settings.Data.LocalizationManager.GetValue(x.SetupName);
            var yStr = Settings.Data.LocalizationManager.GetValue(y.SetupName);

            if(x.Enabled && y.Enabled)
            {
                return xStr.CompareTo(yStr);
            }
            else if(x.Enabled && !y.Enabled)
            {
                return -1;
            }
            else if(!x.Enabled && y.Enabled)
            {
                return 1;
            }
            else
            {
                return xStr.CompareTo(yStr);
            }
        }

        public void PopulateChallengesScavenge()
        {
            PopulateChallenges(_challenges, EChallengeSort.SCAVENGE, _challengeFirstSlotIndex, CHALLENGE_SLOT_COUNT);
        }

        private void OrderChallengesByScavenge(List<GameSetup> challenges = null)
        {
            if(challenges == null)
            {
                challenges = _challenges;
            }

            challenges.Sort((x, y) =>
            {
                if(x.Enabled && y.Enabled)
                {
                    // Among enabled entries, the scavenge flag splits the list into two runs, each
                    // ordered by name. PopulateChallenges then skips the non-scavenge run under
                    // this sort.
                    var x_scavenge = (x.GameType == EGameType.CHALLENGE_SCAVENGE);
                    var y_scavenge = (y.GameType == EGameType.CHALLENGE_SCAVENGE);

                    if(x_scavenge && !y_scavenge)
                    {
                        return 1;
                    }
                    else if(!x_scavenge && y_scavenge)
                    {
                        return -1;
                    }
                    else
                    {
                        return CompareChallengeNames(x, y);
                    }
                }
                else if(x.Enabled && !y.Enabled)
                {
                    return -1;
                }
                else if(!x.Enabled && y.Enabled)
                {
                    return 1;
                }
                else
                {
                    return CompareChallengeNames(x, y);
                }
            });
        }

        public void PopulateChallengesSurvival()
        {
            PopulateChallenges(_challenges, EChallengeSort.SURVIVAL, _challengeFirstSlotIndex, CHALLENGE_SLOT_COUNT);
        }

        public void PopulateChallenges(List<GameSetup> challenges, EChallengeSort sort, int startIndex, int count)
        {
            // A null list falls back to _challenges. The slot walk itself starts at
            // _challengeFirstSlotIndex.
            if(challenges == null)
            {
                challenges = _challenges;
            }

            // Recorded before ordering so that IsListed, used by the scroll properties at the end,
            // filters by the same sort.
            _challengeSort = sort;
            this.OrderChallenges(challenges, sort);

            // challengeIndex walks the list while i counts filled slots. The two drift apart by
            // the number of skipped entries.
            int challengeIndex = _challengeFirstSlotIndex;
            for(var i = 0; i < count; ++i)
            {
                // Once the list runs out, every remaining slot is locked, so a short last page
                // shows locked slots rather than stale ones.
                if(challengeIndex >= challenges.Count)
                {
                    Buttons[i].Lock();
                    continue;
                }

                // A skipped entry advances challengeIndex and decrements i, so the same slot is
                // tried again with the next entry. Example: with entries 3 and 5 disabled and the
                // page starting at 0, slots 0 to 11 take entries 0, 1, 2, 4 and 6 to 13, and the
                // walk ends at 14.
                if(!challenges[challengeIndex] || !challenges[challengeIndex].Enabled ||
                    challenges[challengeIndex].Version > Settings.VersionId)
                {
                    challengeIndex++;
                    i--;
                    continue;
                }

                // Only the scavenge and survival sorts filter by game type. Other sorts show every
                // enabled entry within the version limit.
                switch(sort)
                {
                    case EChallengeSort.SCAVENGE:
                        if(challenges[challengeIndex].GameType != EGameType.CHALLENGE_SCAVENGE)
                        {
                            challengeIndex++;
                            i--;
                            continue;
                        }
                        break;
                    case EChallengeSort.SURVIVAL:
                        if(challenges[challengeIndex].GameType != EGameType.CHALLENGE_SURVIVAL)
                        {
                            challengeIndex++;
                            i--;
                            continue;
                        }
                        break;
                }

                // Completed challenges also get record date and time text; the others show only
                // their name and type.
                if(Settings.Data.PlayerProfile.WasChallengeCompleted(challenges[challengeIndex].name))
                {
                    Buttons[i].UnLock(
                        Settings.Data.LocalizationManager.GetValue(challenges[challengeIndex].SetupName),
                        challenges[challengeIndex].GameType,
                        GetRecordDateText(challenges[challengeIndex]),
                        GetRecordTimeText(challenges[challengeIndex]),
                        challenges[challengeIndex]);
                }
                else
                {
                    Buttons[i].UnLock(
                        Settings.Data.LocalizationManager.GetValue(challenges[challengeIndex].SetupName),
                        challenges[challengeIndex].GameType,
                        challenges[challengeIndex]);
                }

                challengeIndex++;
            }
            // Stored for NextChallenges and ChallengeScrollNext.
            _challengeLastSlotIndex = challengeIndex;

            // Evaluated after the last index is stored, because ChallengeScrollNext reads it.
            _nextButton.gameObject.SetActive(ChallengeScrollNext);
            _prevButtom.gameObject.SetActive(ChallengeScrollPrev);
        }

        private string GetRecordDateText(GameSetup gameSetup)
        {
            // These starting values are always overwritten through the out parameters.
            DateTime timestampAt = DateTime.Now;
            float data = 0.0f;
            Settings.Data.PlayerProfile.GetChallengeCompletionData(gameSetup.name, out data, out timestampAt);

            var dateFormat = "dd/MM/yyyy";
            // The Japanese and Chinese codes switch to year-first order; every other language uses
            // day/month/year.
            switch (Settings.Data.CurrentLanguageCode)
            {
                case "JA":
                case "ZH":
                    dateFormat = "yyyy/MM/dd";
                    break;
            }

            // Both challenge types produce the same date string, and any other game type gets an
            // empty string.
            switch(gameSetup.GameType)
            {
                case EGameType.CHALLENGE_SCAVENGE:
                    return string.Format(CHALLENGE_RECORD_DATE_STR, timestampAt.ToString(dateFormat));
                case EGameType.CHALLENGE_SURVIVAL:
                    return string.Format(CHALLENGE_RECORD_DATE_STR, timestampAt.ToString(dateFormat));
                default:
                    return string.Empty;
            }
        }

        private string GetRecordTimeText(GameSetup gameSetup)
        {
            DateTime timestampAt = DateTime.Now;
            float data = 0.0f;
            Settings.Data.PlayerProfile.GetChallengeCompletionData(gameSetup.name, out data, out timestampAt);

            switch(gameSetup.GameType)
            {
                case EGameType.CHALLENGE_SCAVENGE:
                    // Scavenge records show as seconds with two decimals, so 7.5 becomes "7.50"
                    // followed by the localized seconds word.
                    return string.Format(CHALLENGE_RECORD_TIME_STR, data.ToString("0.00"), Settings.Data.LocalizationManager.GetValue("txt_seconds"));
                case EGameType.CHALLENGE_SURVIVAL:
                    // Survival records are truncated to whole days, so 12.9 shows as 12 followed
                    // by the localized days word.
                    return string.Format(CHALLENGE_RECORD_TIME_STR, (int)data, Settings.Data.LocalizationManager.GetValue("txt_days"));
                default:
                    return string.Empty;
            }
        }

        private void OrderChallengesBySurvival(List<GameSetup> challenges = null)
        {
            if(challenges == null)
            {
                challenges = _challenges;
            }

            // Mirror of OrderChallengesByScavenge for the survival type.
            challenges.Sort((x, y) =>
            {
                if(x.Enabled && y.Enabled)
                {
                    var x_survival = (x.GameType == EGameType.CHALLENGE_SURVIVAL);
                    var y_survival = (y.GameType == EGameType.CHALLENGE_SURVIVAL);

                    if(x_survival && !y_survival)
                    {
                        return 1;
                    }
                    else if(!x_survival && y_survival)
                    {
                        return -1;
                    }
                    else
                    {
                        return CompareChallengeNames(x, y);
                    }
                }
                else if(x.Enabled && !y.Enabled)
                {
                    return -1;
                }
                else if(!x.Enabled && y.Enabled)
                {
                    return 1;
                }
                else
                {
                    return CompareChallengeNames(x, y);
                }
            });
        }

        public bool ChallengeScrollPrev
        {
            get
            {
                // Any page that starts past index 0 offers a previous page.
                return (_challengeFirstSlotIndex > 0);
            }
        }

        public bool ChallengeScrollNext
        {
            get
            {
                var remainingChallenges = 0;
                // Counts entries past the current page with the same filter as the slot walk. A
                // count of zero hides the next button.
                for(var i = _challengeLastSlotIndex; i < _challenges.Count; ++i)
                {
                    if(IsListed(_challenges[i]))
                    {
                        remainingChallenges++;
                    }
                }

                return (remainingChallenges > 0);
            }
        }

        /// <summary>
        /// Whether PopulateChallenges lists the challenge under the current sort.
        /// </summary>
        private bool IsListed(GameSetup challenge)
        {
            // Must match the skip tests in PopulateChallenges. If the two drift apart, the next
            // button and PrevChallenges count entries the slots never show.
            return challenge && challenge.Enabled && challenge.Version <= Settings.VersionId &&
                (_challengeSort != EChallengeSort.SCAVENGE || challenge.GameType == EGameType.CHALLENGE_SCAVENGE) &&
                (_challengeSort != EChallengeSort.SURVIVAL || challenge.GameType == EGameType.CHALLENGE_SURVIVAL);
        }

        public void PrevChallenges()
        {
            // The previous page starts just after the thirteenth listed challenge before this page.
            var listed = 0;
            while(_challengeFirstSlotIndex > 0)
            {
                // Unlisted entries are stepped over without counting. Example: with 24 listed
                // entries and the page starting at 12, entries 11 down to 0 count 1 to 12, so the
                // index reaches 0 and the loop ends there.
                if(IsListed(_challenges[_challengeFirstSlotIndex - 1]) && ++listed > CHALLENGE_SLOT_COUNT)
                {
                    break;
                }
                _challengeFirstSlotIndex--;
            }
            // Keeps the index inside the list before repopulating.
            _challengeFirstSlotIndex = Mathf.Clamp(_challengeFirstSlotIndex, 0, _challenges.Count - 1);

            PopulateChallenges(_challenges, _challengeSort, _challengeFirstSlotIndex, CHALLENGE_SLOT_COUNT);
        }

        public void NextChallenges()
        {
            // The next page begins where the last walk stopped. The clamp holds it at the final
            // entry if the walk reached the end of the list.
            _challengeFirstSlotIndex = _challengeLastSlotIndex;
            _challengeFirstSlotIndex = Mathf.Clamp(_challengeFirstSlotIndex, 0, _challenges.Count - 1);

            PopulateChallenges(_challenges, _challengeSort, _challengeFirstSlotIndex, CHALLENGE_SLOT_COUNT);
        }

        /// <summary>
        /// Back from the challenge list returns to the game-mode menu.
        /// </summary>
        public override MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return MenuControl.EMenuCurrentView.MENU_GAME_MODE;
            }
        }
    }
}
