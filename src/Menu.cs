/*
 * Drives the in-game pause menu and the base info panel. Each open method disables camera or
 * building input, records the current time scale and loads the saved audio and camera sliders from
 * PlayerPrefs. Each close method restores input according to the active canvas menu, restores the
 * recorded time scale and writes the sliders back. The single instance is exposed statically, and
 * two static events announce the base info panel opening and closing. LoadMainMenu leaves the
 * level, stopping the network session in multiplayer.
 */
using Mirror;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public bool InMenu;
    public static Menu instance;
    public GameObject ExitZone;
    public GameObject MainMenu;
    [SerializeField] private BaseInfo baseInfo;
    public static UnityEvent OnBaseInfoOpen = new UnityEvent();
    public static UnityEvent OnBaseInfoClose = new UnityEvent();
    public Button RestartButton;
    public GameObject BackToLevelEditorButton;
    public GameObject MainButtons;
    public Settings settings;
    [SerializeField] private Slider MusicSlider;
    [SerializeField] private Slider SoundSlider;
    [SerializeField] private Slider CameraSlider;
    [SerializeField, Space] private Text goToMainMenu;
    /// <summary>
    /// Shared by both open methods, each of which overwrites it; both close methods restore
    /// Time.timeScale from it. A game that was already slowed or paused before opening therefore
    /// stays that way after closing. It starts at 1 for a close that comes before any open.
    /// </summary>
    private float lastTimeScale = 1;


    void Awake()
    {
        instance = this;
        string activeScene = SceneManager.GetActiveScene().name;

        // Outside the two named scenes, the first four children of MainButtons are restacked at y
        // = 202 - i*132, which gives 202, 70, -62 and -194, and the back-to-editor button is
        // hidden. MainButtons needs at least four children or GetChild throws.
        if (activeScene != "betaUserLevel" && activeScene != "betaLevelEditor")
        {
            for (int i = 0; i < 4; i++)
            {
                MainButtons.transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 202f - i * 132f);
            }
            if (BackToLevelEditorButton != null) BackToLevelEditorButton.SetActive(false);
        }
        else if (activeScene == "betaLevelEditor" && RestartButton != null)
        {
            RestartButton.interactable = false;
        }
    }

    public void OpenMainMenu()
    {
        AudioManager.instance.PlayMenuClick();
        if ((bool)MoveCamera.instance && MoveCamera.instance.enabled)
        {
            MoveCamera.instance.enabled = false;
        }
        if ((bool)BuildingManager.team1 && BuildingManager.team1.enabled)
        {
            BuildingManager.team1.SetCurrentObject(-1);
            BuildingManager.team1.enabled = false;
        }
        // Recorded before the single-player branch sets the scale to 0; otherwise closing would
        // restore 0 and leave the game frozen.
        lastTimeScale = Time.timeScale;

        // In multiplayer the game clock keeps running and restart is unavailable. Only
        // single-player pauses by setting the scale to 0, with restart allowed except in the level
        // editor scene.
        if (LevelSettings.instance.IsMultiplayerLevel)
        {
            RestartButton.interactable = false;
        }
        else
        {
            RestartButton.interactable = SceneManager.GetActiveScene().name != "betaLevelEditor";
            Time.timeScale = 0;
        }
        goToMainMenu.text = LocalizationManager.GetGoToMainMenuText(LevelSettings.instance.IsMultiplayerLevel);
        AudioListener.pause = true;
        ExitZone.SetActive(true);
        MainMenu.SetActive(true);
        InMenu = true;
        AudioManager.instance.IsOnBackground = true;
        MainButtons.SetActive(true);
        // The menu opens on the main buttons with the settings panel hidden, whatever state it was
        // closed in.
        settings.SetState(false);

        // When nothing has been saved yet, the sliders default to -18 for music, 0 for sound and 1
        // for camera speed.
        MusicSlider.value = PlayerPrefs.GetFloat("music", -18);
        SoundSlider.value = PlayerPrefs.GetFloat("sound", 0);
        CameraSlider.value = PlayerPrefs.GetFloat("cameraSpeed", 1);
    }

    public void CloseMainMenu()
    {
        AudioManager.instance.PlayMenuClick();
        // Input is given back to whichever side the current canvas menu needs: the camera when it
        // isn't the Building menu, the building manager when it is. If CanvasManager is missing,
        // neither is re-enabled.
        if ((bool)MoveCamera.instance && !MoveCamera.instance.enabled && (bool)CanvasManager.instance && CanvasManager.instance.CurrentMenu != CanvasManager.MenuType.Building)
        {
            MoveCamera.instance.enabled = true;
        }
        if ((bool)BuildingManager.team1 && !BuildingManager.team1.enabled && (bool)CanvasManager.instance && CanvasManager.instance.CurrentMenu == CanvasManager.MenuType.Building)
        {
            BuildingManager.team1.enabled = true;
        }
        Time.timeScale = lastTimeScale;
        // Audio resumes only at normal speed: restoring 1 unpauses it, while restoring 0 or 0.5
        // keeps the listener paused.
        AudioListener.pause = Time.timeScale != 1f;
        ExitZone.SetActive(false);
        MainMenu.SetActive(false);

        // Slider values are persisted on close, so the next open reads them back.
        PlayerPrefs.SetFloat("music", MusicSlider.value);
        PlayerPrefs.SetFloat("sound", SoundSlider.value);
        PlayerPrefs.SetFloat("cameraSpeed", CameraSlider.value);
        InMenu = false;
    }

    public void RestartLevel()
    {
        AudioManager.instance.PlayMenuClick();
        ChangeLevel.instance.ResetLevel();
    }

    public void OpenBaseInfo()
    {
        OnBaseInfoOpen.Invoke();
        AudioManager.instance.PlayMenuClick();

        baseInfo.Open();

        // Only the camera's CameraEnabled flag is cleared here and the component stays enabled;
        // CloseAllMenu sets both back.
        if ((bool)MoveCamera.instance && MoveCamera.instance.enabled)
        {
            MoveCamera.instance.CameraEnabled = false;
        }
        if ((bool)BuildingManager.team1 && BuildingManager.team1.enabled)
        {
            BuildingManager.team1.SetCurrentObject(-1);
            BuildingManager.team1.enabled = false;
        }

        AudioManager.instance.IsOnBackground = true;

        if ((bool)AllSquadsController.instance)
        {
            AllSquadsController.instance.DisableSquadAndSpawn();
        }

        // Recorded without pausing, so CloseAllMenu restores the same scale the game had when the
        // panel opened.
        lastTimeScale = Time.timeScale;

        ExitZone.SetActive(true);
        InMenu = true;

        MusicSlider.value = PlayerPrefs.GetFloat("music", -18);
        SoundSlider.value = PlayerPrefs.GetFloat("sound", 0);
        CameraSlider.value = PlayerPrefs.GetFloat("cameraSpeed", 1);
    }

    public void CloseAllMenu()
    {
        // The base info panel is closed, and its event fired, only when it reports being open. The
        // shared restore below also hides the pause menu.
        if (baseInfo.IsOpened)
        {
            OnBaseInfoClose.Invoke();
            baseInfo.Close();
        }
        AudioManager.instance.PlayMenuClick();
        CanvasManager canvasManager = CanvasManager.instance;
        if (canvasManager != null)
        {
            if (canvasManager.CurrentMenu != CanvasManager.MenuType.Building && (bool)MoveCamera.instance)
            {
                MoveCamera.instance.CameraEnabled = true;
                MoveCamera.instance.enabled = true;
            }
            else if (canvasManager.CurrentMenu == CanvasManager.MenuType.Building && (bool)BuildingManager.team1)
            {
                BuildingManager.team1.enabled = true;
            }
        }

        // Unlike CloseMainMenu, this also clears the background-audio flag.
        AudioManager.instance.IsOnBackground = false;
        Time.timeScale = lastTimeScale;
        AudioListener.pause = Time.timeScale != 1f;
        ExitZone.SetActive(false);
        MainMenu.SetActive(false);

        PlayerPrefs.SetFloat("music", MusicSlider.value);
        PlayerPrefs.SetFloat("sound", SoundSlider.value);
        PlayerPrefs.SetFloat("cameraSpeed", CameraSlider.value);
        InMenu = false;
    }

    public void OpenSettings()
    {
        AudioManager.instance.PlayMenuClick();
        // Settings and main buttons are shown one at a time, and closing settings saves the
        // sliders immediately.
        MainButtons.SetActive(false);
        settings.SetState(true);
    }

    public void CloseSettings()
    {
        AudioManager.instance.PlayMenuClick();
        MainButtons.SetActive(true);
        settings.SetState(false);

        PlayerPrefs.SetFloat("music", MusicSlider.value);
        PlayerPrefs.SetFloat("sound", SoundSlider.value);
        PlayerPrefs.SetFloat("cameraSpeed", CameraSlider.value);
    }

    public void SetMusicVolume(float value)
    {
        AudioManager.instance.SetMusicVolume(value);
    }
    public void SetSoundVolume(float value)
    {
        AudioManager.instance.SetSoundVolume(value);
    }

    public void SetCameraSpeed(float value)
    {
        // Writes straight to the camera, so a speed change takes effect while the menu is still
        // open.
        MoveCamera.instance.cameraSpeed = value;
    }

    public void LoadMainMenu()
    {
        AudioManager.instance.PlayMenuClick();
        // Time scale and audio pause are global, so they are reset before leaving; otherwise the
        // next scene would start frozen or silent.
        Time.timeScale = 1;
        AudioListener.pause = false;
        if (Pool.instance != null)
            Destroy(Pool.instance.gameObject);
        if (LevelEditorSettings.instance != null)
            Destroy(LevelEditorSettings.instance.gameObject);
        // A multiplayer exit goes through Mirror: the host stops both server and client, while a
        // client only disconnects, and no scene is loaded here. Single-player loads the main menu
        // through ChangeLevel.
        if (LevelSettings.instance != null && LevelSettings.instance.IsMultiplayerLevel)
        {
            if (NetworkManager.singleton.mode == NetworkManagerMode.Host)
            {
                NetworkManager.singleton.StopHost();
            }
            else
            {
                NetworkManager.singleton.StopClient();
            }
        }
        else
        {
            ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, 1f);
        }
    }
}
