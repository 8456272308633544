/*
 * Wraps singleton calls in public instance methods so they can be wired to UnityEvents in the
 * inspector. Only StartDialog checks for a missing instance or argument, logging an error and
 * returning; the other methods use their singletons directly.
 */
using UnityEngine;

public class SingletonesActions : MonoBehaviour
{
    public void StartDialog(Dialog dialog)
    {
        if (DialogSystem.instance == null)
        {
            Debug.LogError("Actions Error! Instance Of Dialog System is NULL");
            return;
        }
        if (dialog == null)
        {
            Debug.LogError("Actions Error! Dialog is NULL");
            return;
        }

        DialogSystem.instance.StartDialog(dialog);
    }

    public void CompleteLevel(float fadeTime)
    {
        // The level is marked finished before the main menu load begins at the map start point.
        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, fadeTime);
    }

    public void ChangeCameraSpeed(float cameraSpeed)
    {
        MoveCamera.instance.cameraSpeed = cameraSpeed;
    }

    public void PLayMenuClick()
    {
        AudioManager.instance.PlayMenuClick();
    }

    public void OpenChat()
    {
        ChatUI.Instance.Open();
    }
}
