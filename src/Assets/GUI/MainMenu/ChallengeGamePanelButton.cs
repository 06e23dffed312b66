/*
 * One challenge entry in the menu, built on GamePanelButton. Lock blanks its title, record labels
 * and setup, and disables the button. UnLock fills these in, loads a mode icon chosen by game
 * type, and enables the button.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.GUI;

    public class ChallengeGamePanelButton : GamePanelButton
    {
        [SerializeField]
        public Wrapped _recordDateLabel;
        [SerializeField]
        public Wrapped _recordTimeLabel;

        public void Lock()
        {
            Set(string.Empty, string.Empty, string.Empty, null);
            GetComponent<Button>().interactable = false;
        }

        /// <summary>
        /// Unlocks with no record, so both record labels are set to empty.
        /// </summary>
        public void UnLock(string title, EGameType gameType, GameSetup gameSetup)
        {
            UnLock(title, gameType, string.Empty, string.Empty, gameSetup);
        }

        public void UnLock(string title, EGameType gameType, string recordDate, string recordTime, GameSetup gameSetup)
        {
            Set(title, recordDate, recordTime, gameSetup);
            // The icon name is "icon_" followed by the lower-cased enum name, loaded from
            // Resources.
            GameModeSprite = Resources.Load<Sprite>("icon_" + gameType.ToString().ToLower());
            GetComponent<Button>().interactable = true;
        }

        private void Set(string title, string recordDate, string recordTime, GameSetup gameSetup)
        {
            GameModeTitle = title;
            GameSetup = gameSetup;
            // Record labels are optional, and an unassigned one is skipped.
            if (_recordDateLabel)
            {
                _recordDateLabel.text = recordDate;
            }
            if (_recordTimeLabel)
            {
                _recordTimeLabel.text = recordTime;
            }
        }
    }
}
