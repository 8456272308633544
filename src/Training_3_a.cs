/*
 * Runs a scripted training invasion and then walks the player through the base info panel. Start
 * hides the sprites of the enemy and sleeping squads and starts a timed coroutine. That coroutine
 * turns on the enemy squads and the team 2 AI, fires a row of explosions, and wakes the sleeping
 * squads one by one. After that a chain of one-shot event handlers runs in a fixed order: the
 * unite-squads dialog ends, the base info panel opens, the auto-connect setting changes, and the
 * panel closes. The closing dialog depends on whether auto-connect ended up on or off.
 */
using AI;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Training_3_a : MonoBehaviour
{
    [SerializeField] private ObjectivesSO objectives;
    [SerializeField] private Dialog invasionStarted, uniteSquads;
    [Space, SerializeField] private Dialog squadsCanAutoConnect;
    [SerializeField] private Dialog squadsCanNotAutoConnect;
    [Space, SerializeField] private float timeBeforeInvasion = 5f;
    [SerializeField] private CreateSquadInField[] enemyStartSquads = Array.Empty<CreateSquadInField>();
    [SerializeField] private Transform[] explosionPoints = Array.Empty<Transform>();
    [SerializeField] private CreateSquadInField[] sleepingSquads = Array.Empty<CreateSquadInField>();
    [Space]
    [SerializeField] private RectTransform baseInfoButton;
    [SerializeField] private RectTransform autoConnectSquadsButton;

    private BaseInfo baseInfo;

    /// <summary>
    /// BaseInfo.Instance is cached once here, so the event handlers and OnDestroy all subscribe and
    /// unsubscribe on the same object.
    /// </summary>
    private void Start()
    {
        baseInfo = BaseInfo.Instance;

        // Only the sprite renderers are hidden at this point. The squads appear later, when
        // StartInvasion and WakeUpAllSquads set each component's enabled flag.
        foreach (var item in sleepingSquads)
        {
            item.GetComponent<SpriteRenderer>().enabled = false;
        }
        foreach (var item in enemyStartSquads)
        {
            item.GetComponent<SpriteRenderer>().enabled = false;
        }

        StartCoroutine(StartInvasion());
    }
    /// <summary>
    /// The object can be destroyed at any step of the chain, so all three handlers are detached
    /// here. Removing a delegate that was never added to a C# event does nothing.
    /// </summary>
    private void OnDestroy()
    {
        if (baseInfo != null)
        {
            baseInfo.Opened -= OnBaseInfoOpened;
            baseInfo.Closed -= OnBaseInfoClosed;
            baseInfo.AutoConnectSquadsChanged -= OnAutoConnectSquadsChanged;
        }
    }
    /// <summary>
    /// Timeline: after timeBeforeInvasion (5 s by default), the enemy squads and team 2 AI start.
    /// One second later the explosions begin, and 1.5 s after that the sleeping squads start
    /// waking.
    /// </summary>
    private IEnumerator StartInvasion()
    {
        yield return CachedWaitTime.GetWaitTime(timeBeforeInvasion);

        foreach (var item in enemyStartSquads)
        {
            item.enabled = true;
        }
        if (AiManager.team2)
            AiManager.team2.AIEnabled = true;

        DialogSystem.instance.StartDialog(invasionStarted);

        yield return CachedWaitTime.OneSecond;

        // This coroutine is started without being yielded, so the 1.5 s wait below runs alongside
        // the explosions. Waking can therefore begin before the last point has exploded.
        StartCoroutine(ExplodeAllExplosions());

        yield return CachedWaitTime.OneAndHalfSeconds;

        StartCoroutine(WakeUpAllSquads());
    }
    private IEnumerator ExplodeAllExplosions()
    {
        // The wait comes before each explosion, including the first one. For example, with a 0.5 s
        // gap the points fire at 0.6, 1.2 and 1.8 s.
        WaitForSeconds waitTime = CachedWaitTime.GetWaitTime(ExplosiveManager.instance.TimeBetweenExplosion + .1f);

        foreach (var item in explosionPoints)
        {
            yield return waitTime;
            ExplosiveManager.instance.ExplodeCanonHitExplosion(item.position, false, true, true, true, true);
        }
    }
    private IEnumerator WakeUpAllSquads()
    {
        WaitForSeconds waitTime = CachedWaitTime.PointThreeSeconds;

        foreach (var item in sleepingSquads)
        {
            yield return waitTime;

            item.enabled = true;
        }

        // Only the line infantry and engineer buttons are enabled, and only after every sleeping
        // squad has been woken 0.3 s apart.
        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.LineInf, AviableSoldiers.ButtonType.Engineers);
        DialogSystem.instance.StartDialog(uniteSquads);
        // The listener is added after StartDialog, and it removes itself on its first call, so it
        // reacts to this dialog ending once.
        DialogSystem.instance.OnDialogEnd.AddListener(OnUniteSquadsDialogEnd);
    }
    private void OnUniteSquadsDialogEnd()
    {
        DialogSystem.instance.OnDialogEnd.RemoveListener(OnUniteSquadsDialogEnd);

        // The camera is frozen so the highlighted UI elements stay where the player expects them.
        MoveCamera.instance.enabled = false;
        AllSquadsController.instance.DisableSquadAndSpawn();

        baseInfo.Opened += OnBaseInfoOpened;
        // GetOrCreateInstance is used for the first highlight in the chain. The later steps rely
        // on Instance.
        ElementHighlighter.GetOrCreateInstance.Highlight(baseInfoButton);
    }
    private void OnBaseInfoOpened()
    {
        baseInfo.Opened -= OnBaseInfoOpened;

        ElementHighlighter.Instance.Highlight(autoConnectSquadsButton);

        baseInfo.AutoConnectSquadsChanged += OnAutoConnectSquadsChanged;
    }
    /// <summary>
    /// The new value is ignored, so turning auto-connect either on or off moves the tutorial
    /// forward. What happened is checked later, in StartDialogAboutConnection.
    /// </summary>
    private void OnAutoConnectSquadsChanged(bool value)
    {
        baseInfo.AutoConnectSquadsChanged -= OnAutoConnectSquadsChanged;

        ElementHighlighter.Instance.DisableHighliht();

        baseInfo.Closed += OnBaseInfoClosed;
    }
    private void OnBaseInfoClosed()
    {
        baseInfo.Closed -= OnBaseInfoClosed;

        StartCoroutine(StartDialogAboutConnection());
    }
    /// <summary>
    /// The half-second delay lets the closing panel finish first. The dialog shown depends on
    /// AutoSquadsConnector's state at that moment.
    /// </summary>
    private IEnumerator StartDialogAboutConnection()
    {
        yield return CachedWaitTime.HalfSecond;

        if (AutoSquadsConnector.Instance.IsOn)
            DialogSystem.instance.StartDialog(squadsCanAutoConnect);
        else
            DialogSystem.instance.StartDialog(squadsCanNotAutoConnect);
    }
}
