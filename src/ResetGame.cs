/*
 * Restarts a scavenge game by choosing a level name and sending the loader to it. Challenge games
 * reuse the forced level stem, and other scavenge games take a random scavenge level.
 */
using UnityEngine;

public class ResetGame {
   
		private static string GameLevel;
	

	public static void  RestartLevel() {
	

		if (GameSessionData.Instance.Setup.IsScavengeGame()) {
			if (GameSessionData.Instance.Setup.IsChallengeGame ()) {
				GameLevel = GameSessionData.Instance.Setup.ForcedLevelStem;
			} else {
				GameLevel = GameSessionData.Instance.Setup.GetRandomScavengeLevelName ();
			}
			if (GameLevel != null) {
                // Only this branch loads; a null name, or the non-scavenge branch, just leaves
                // GameLevel set.
                DoRestart();
            }
		} else {			
			GameLevel = GameSessionData.Instance.Setup.ForcedLevelStem;
		}
	}

    private static void DoRestart()
    {
        SoundManager.Instance.StopSFX();
        Loading.Loader.NextLevelName = GameLevel;
        Loading.Loader.GoToLoading(false);
    }
}
