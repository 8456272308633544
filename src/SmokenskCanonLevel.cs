/*
 * Runs a multi-stage cannon level, each stage bounding the sniper camera and tracking one French
 * and one Russian squad. ActivateNextBoundsSmooth either starts a faded switch to the next stage
 * or ends the level after the last stage. The switch hides the shoot canvas, fades, swaps active
 * objects and the camera view, then subscribes to both squads' SoldierDied events. A stage ends
 * when no French soldiers remain or Russians drop below aliveRussiansToEnd: handlers unsubscribe,
 * start the stage's dialog and request the next stage. The activatingNextTargets and levelEnded
 * flags keep repeated triggers from stacking switches or level endings.
 */
using System;
using UnityEngine;
using NaughtyAttributes;
using System.Collections;

public class SmokenskCanonLevel : MonoBehaviour
{
	[Serializable]
    private class LevelTargets
    {
	    public Vector2 minCameraBounds;
	    public Vector2 maxCameraBounds;
	    [Space]
	    public Vector2 startViewPosition;
	    [Space]
	    public int aliveRussiansToEnd;
	    public ShootableSquad frenchSquads;
	    public ShootableSquad russianSquads;
	    [Space] 
	    public Dialog targetsLoadedDialog;
	    public Dialog frenchesDiedDialog;
	    public Dialog russiansDiedDialog;
	    [Space]
	    public GameObject[] objectsToActivate;
	    public GameObject[] objectsToDeactivate;

	    public LevelTargets(Vector2 min, Vector2 max)
	    {
		    minCameraBounds = min;
		    maxCameraBounds = max;
		    // The view starts at the middle of the bounds: the first default stage gives (200,
		    // -3.27).
		    startViewPosition = (min + max) / 2;
	    }
    }

	/// <summary>
	/// These initializers only supply defaults; serialized inspector values replace them.
	/// </summary>
	[SerializeField] private LevelTargets[] cameraBounds = new LevelTargets[]
	{
		new LevelTargets( // First
			new Vector2(102f, -22.58f), new Vector2(298f, 16.04f)
		),
		new LevelTargets( // Second
			new Vector2(440, -20), new Vector2(560, 20)
		),
	};
	
	[Space]
	[SerializeField] private float canonShootCameraSize = 8;
	[Space]
	[SerializeField] private UnityEngine.UI.Text frenchSoldiersCount;
	[Space]
	[SerializeField] private GameObject shootCanvas;
	[SerializeField] private MoveTowardsCamera cameraObstacle;
	[SerializeField] private MainMenu.CameraMoveMenu playerCamera;
	[SerializeField] private SniperCamera sniperCamera;

	
	private int maxRussianSoldiersCount;
	private int currentTargetsIndex = -1;
	private LevelTargets currentTargets;
	private bool activatingNextTargets;
	private bool levelEnded;


	public void ActivateNextBoundsSmooth(float fadeInOutTime, float startDelay)
	{
		// Ignores calls while a switch is still running, until the new stage is shown.
		if (activatingNextTargets)
		{
			return;
		}
		// With two stages, a call made while index 1 is showing ends the level.
		if (currentTargetsIndex + 1 < cameraBounds.Length)
		{
			StartCoroutine(SwitchToNextTargets(fadeInOutTime, startDelay));
		}
		else
		{
			EndLevel();
		}
	}

	public void ActivateNextBoundsSmooth(float fadeInOutTime)
	{
		if (activatingNextTargets)
		{
			return;
		}
		if (currentTargetsIndex + 1 < cameraBounds.Length)
		{
			StartCoroutine(SwitchToNextTargets(fadeInOutTime, 0));
		}
		else
		{
			EndLevel();
		}
	}

	public void EndLevel()
	{
		if (levelEnded)
		{
			return;
		}
		levelEnded = true;
		// levelEnded makes this run once; the delay leaves time before the menu loads.
		StartCoroutine(EndLevelWithDelay(2));
	}
	
	private void ActivateNextBounds()
	{
		// The index starts at -1, so the first switch shows stage 0.
		currentTargetsIndex++;
		playerCamera.enabled = false;
		sniperCamera.enabled = true;
		// Stage handlers normally unsubscribe themselves; this also covers a switch that happens
		// while the old stage is still subscribed.
		if (currentTargets != null)
		{
			currentTargets.frenchSquads.SoldierDied -= UpdateFrenchSoldiersCount;
			currentTargets.russianSquads.SoldierDied -= OnRussianSoldierDied;
		}
		currentTargets = cameraBounds[currentTargetsIndex];
		GameObject[] objectsToDeactivate = currentTargets.objectsToDeactivate;
		GameObject[] objectsToActivate = currentTargets.objectsToActivate;
		// Deactivation runs first, so an object listed in both arrays ends up active.
		foreach (GameObject objectToDeactivate in objectsToDeactivate)
		{
			objectToDeactivate.SetActive(false);
		}
		foreach (GameObject objectToActivate in objectsToActivate)
		{
			objectToActivate.SetActive(true);
		}
		sniperCamera.ControlEnabled = true;
		sniperCamera.SetCameraPositionAndSize(currentTargets.startViewPosition, canonShootCameraSize, currentTargets.minCameraBounds, currentTargets.maxCameraBounds);
		// Called after the camera is placed, so the obstacle snaps to the new view rather than
		// easing across it.
		cameraObstacle.TeleportToCamera();
	}

	private IEnumerator SwitchToNextTargets(float fadeInOutTime, float waitBeforeFade = 0)
	{
		activatingNextTargets = true;
		shootCanvas.SetActive(false);
		if (waitBeforeFade > 0)
		{
			yield return CachedWaitTime.GetWaitTime(waitBeforeFade);
		}
		ChangeLevel.instance.FadeInOut(fadeInOutTime, fadeInOutTime, 0.1f);
		// The stage swap happens fadeInOutTime into the fade.
		yield return CachedWaitTime.GetWaitTime(fadeInOutTime);
		ActivateNextBounds();
		// Waiting one frame keeps the canvas hidden until the new stage has been applied.
		yield return null;
		shootCanvas.SetActive(true);
		// Cleared before subscribing, so a stage that ends during the dialog wait can still switch.
		activatingNextTargets = false;
		currentTargets.frenchSquads.SoldierDied += UpdateFrenchSoldiersCount;
		currentTargets.russianSquads.SoldierDied += OnRussianSoldierDied;
		UpdateFrenchSoldiersCount();
		// The maximum is only recorded for the debug log of remaining Russians.
		maxRussianSoldiersCount = currentTargets.russianSquads.SoldiersCount;
		
		yield return CachedWaitTime.GetWaitTime(fadeInOutTime + 0.1f);
		Dialog targetsLoadedDialog = currentTargets.targetsLoadedDialog;
		if (targetsLoadedDialog != null)
		{
			DialogSystem.instance.StartDialog(targetsLoadedDialog);
		}
	}

	private void UpdateFrenchSoldiersCount()
	{
		int frenchesCount = currentTargets.frenchSquads.SoldiersCount;
		frenchSoldiersCount.text = frenchesCount.ToString();

		// Unsubscribing first means later deaths in this stage cannot request the switch again.
		if (frenchesCount == 0)
		{
			currentTargets.frenchSquads.SoldierDied -= UpdateFrenchSoldiersCount;
			currentTargets.russianSquads.SoldierDied -= OnRussianSoldierDied;
			Dialog frenchesDiedDialog = currentTargets.frenchesDiedDialog;
			if (frenchesDiedDialog != null)
			{
				DialogSystem.instance.StartDialog(frenchesDiedDialog);
			}
			// Waits 2 s, then fades for 1 s each way before the next stage, or ends the level if
			// none is left.
			ActivateNextBoundsSmooth(1, 2);
		}
	}

	private void OnRussianSoldierDied()
	{
		int russiansCount = currentTargets.russianSquads.SoldiersCount;
		Debug.Log($"Russians left: {russiansCount} / {maxRussianSoldiersCount}");
		// The check is strict: with aliveRussiansToEnd 5, the stage ends when the count reaches 4.
		if (russiansCount < currentTargets.aliveRussiansToEnd)
		{
			currentTargets.frenchSquads.SoldierDied -= UpdateFrenchSoldiersCount;
			currentTargets.russianSquads.SoldierDied -= OnRussianSoldierDied;
			Dialog russiansDiedDialog = currentTargets.russiansDiedDialog;
			if (russiansDiedDialog != null)
			{
				DialogSystem.instance.StartDialog(russiansDiedDialog);
			}
			ActivateNextBoundsSmooth(1, 2);
		}
	}

	private IEnumerator EndLevelWithDelay(float delayTime)
	{
		// Finishes the level first, then loads the main menu at its map start point.
		yield return CachedWaitTime.GetWaitTime(delayTime);
		ChangeLevel.instance.LevelFinished();
		ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, 3);
	}
}
