/*
 * Drives the settings panel. Side-menu buttons each open one panel, and handlers for toggles and
 * sliders write choices to PlayerPrefs, LevelSettings, the team-2 AI manager or the multiplayer
 * debug visualizers. SetState(true) runs a one-time Initialize and then opens the first panel.
 * Initialize attaches per-menu OnOpen callbacks, hides the AI menu button while a Mirror
 * NetworkManager exists, and stacks the visible buttons. Opening a panel first resets every menu
 * to narrow, grey and hidden, then widens and whitens the chosen one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Toggle = UnityEngine.UI.Toggle;

public class Settings : MonoBehaviour
{
	/// <summary>
	/// Pairs a side button with the panel it opens; OnOpen is a delegate, so Unity does not
	/// serialize it and code must assign it.
	/// </summary>
	[Serializable]
	class SettingsSideMenu
	{
        public RectTransform button;
		public UnityEngine.UI.Image buttonImage;

		[Space]
		public GameObject uiPanel;

        public Action OnOpen;

		public Vector2 SizeDelta
        {
			get
            {
				return button.sizeDelta;
            }
			set
            {
				button.sizeDelta = value;
            }
        }
		public Vector2 AnchoredPosition
		{
			get
			{
				return button.anchoredPosition;
			}
			set
			{
				button.anchoredPosition = value;
			}
		}
	}
    
	/// <summary>
	/// Index matters: 0 opens by default and anchors the button stack, 1 is the AI menu and 2 the
	/// multiplayer menu.
	/// </summary>
	[SerializeField] SettingsSideMenu[] sideMenus;

    #region General settings
    [Space]
    [SerializeField] Toggle showClickZone;
	#endregion

	#region AI settings
	[Header("AI Settings")]
	[SerializeField] Toggle ai;
    [SerializeField] Slider difficult;
    [SerializeField] Slider shootCoeff;
	#endregion

	#region Multiplayer settings
	[Header("Multiplayer Settings")]
	[SerializeField] Toggle idVisulizer;
	[SerializeField] Toggle packageVisualizer;
	#endregion

	const float NOT_SELECTED_WIDTH = 300f;
    const float SELECTED_WIDTH = 350f;

    static Color white = CachedColors.white;
    static Color grey = new Color(0.7f, 0.7f, 0.7f, 1f);

	bool initialized;

    public void SetState(bool value)
	{
		gameObject.SetActive(value);

		if (value == true)
		{
			Initialize();

            // Runs after Initialize, so the OnOpen callbacks already exist when panel 0 opens.
            OpenSettingsTypePanel(0);

			showClickZone.isOn = true;
			// Defaults to on when the key was never saved.
			ai.isOn = PlayerPrefs.GetInt("ai", 1) == 1;
        }
	}
	
    void Initialize()
    {
		if (initialized)
			return;

		// The sliders load from LevelSettings each time the AI menu opens, so they show values
		// changed elsewhere.
		sideMenus[1].OnOpen = () =>
		{
			difficult.value = LevelSettings.instance.AiSpawnRate;
			shootCoeff.value = LevelSettings.instance.AiShootCoefficient;
		};

		sideMenus[2].OnOpen = () =>
		{
			// Uses SetIsOnWithoutNotify, so syncing the toggles fires no value-changed handlers.
			idVisulizer.SetIsOnWithoutNotify(MultiplayerIDVisualizer.Instance != null && MultiplayerIDVisualizer.Instance.GameObjectActive);
			packageVisualizer.SetIsOnWithoutNotify(PackageReciver.instance != null && PackageReciver.instance.GameObjectActive);
		};

        initialized = true;
		int _devMode = PlayerPrefs.GetInt("DevMode", 0);

		// In a networked session the AI button is hidden; RepositionSideButtons then closes the
		// gap it leaves.
		if (Mirror.NetworkManager.singleton != null)
			sideMenus[1].button.gameObject.SetActive(false);

        RepositionSideButtons();
    }
	public void OpenSettingsTypePanel(int panelType)
	{
		AudioManager.instance.PlayMenuClick();
		
		UnselectAllSideButtons();

		var selectedButton = sideMenus[panelType];
		selectedButton.uiPanel.SetActive(true);
		// Only the width changes; keeping the height preserves the stack laid out by
		// RepositionSideButtons.
		selectedButton.button.sizeDelta = new Vector2(SELECTED_WIDTH, selectedButton.SizeDelta.y);
		selectedButton.buttonImage.color = white;

        selectedButton.OnOpen?.Invoke();
	}


	public void ShowClickZone(bool value)
	{
		AudioManager.instance.PlayMenuClick();
		CanvasManager.instance.SetShowClikcZone(value);
		PlayerPrefs.SetInt("showClick", value ? 1 : 0);
	}

	public void ActivateAi(bool value)
	{
		AudioManager.instance.PlayMenuClick();
		// Saved as 1 or 0, which SetState reads back into the AI toggle.
		PlayerPrefs.SetInt("ai", value == true ? 1 : 0);
	}
	public void SetSpawnRate(float spawnRate)
	{
		LevelSettings.instance.AiSpawnRate = spawnRate;

		// A running team-2 AI gets the new rate at once; otherwise only LevelSettings keeps it.
		if (AI.AiManager.team2)
			AI.AiManager.team2.SetNewAiSpawnRate(spawnRate);
	}
	public void SetShootCoefficient(float coeff)
	{
		LevelSettings.instance.AiShootCoefficient = coeff;

		if (AI.AiManager.team2)
            AI.AiManager.team2.SetNewAiShootCoefficient(coeff);
	}
	public void SetIdVisulizerVisible(bool value)
    {
		AudioManager.instance.PlayMenuClick();

        // Turning off a visualizer that was never created does nothing; turning one on creates it
        // on demand.
        if (!value && MultiplayerIDVisualizer.Instance == null)
        {
            return;
        }

		if (MultiplayerIDVisualizer.Instance == null)
			MultiplayerIDVisualizer.CreateInstance();

        MultiplayerIDVisualizer.Instance.GameObjectActive = value;
    }
    public void SetPackageInfoVisible(bool value)
    {
        AudioManager.instance.PlayMenuClick();

        if (!value && PackageReciver.instance == null)
        {
            return;
        }

        if (PackageReciver.instance == null)
            PackageReciver.CreateInstance();

        PackageReciver.instance.GameObjectActive = value;
    }
	void UnselectAllSideButtons()
	{
        foreach (var sideMenu in sideMenus)
		{
			sideMenu.uiPanel.SetActive(false);
			sideMenu.button.sizeDelta = new Vector2(NOT_SELECTED_WIDTH, sideMenu.SizeDelta.y);
			sideMenu.buttonImage.color = grey;
		}
	}
	void RepositionSideButtons()
	{
		// Uses the first button's position as the top, so sideMenus[0] must stay visible for the
		// stack to start there.
		Vector2 _anchPos = sideMenus[0].AnchoredPosition;
		foreach (var sideMenu in sideMenus)
        {
			if (sideMenu.button.gameObject.activeSelf)
            {
				sideMenu.AnchoredPosition = _anchPos;
				// Example: three buttons 100 high start at y 0, and the second is hidden. The
				// first stays at 0 and the third moves to -100.
				_anchPos.y -= sideMenu.SizeDelta.y;
            }
        }
	}
}
