/*
 * Handles UI buttons. Leaving for the main menu plays the click, resets timeScale and audio pause,
 * destroys the Pool and LevelEditorSettings objects when present and asks ChangeLevel for the
 * menu. Restart defers to ChangeLevel.
 */
using UnityEngine;

public class BackToMainMenu : MonoBehaviour {
    public void LoadMainMenu() {
        AudioManager.instance.PlayMenuClick();
        Time.timeScale = 1;
        AudioListener.pause = false;
        if (Pool.instance!=null) {
            Destroy(Pool.instance.gameObject);
        }
        if (LevelEditorSettings.instance != null) {
            Destroy(LevelEditorSettings.instance.gameObject);
        }
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.NearMapTent, 1);
    }

    public void RestartLevel() {
        ChangeLevel.instance.ResetLevel();
    }
}
