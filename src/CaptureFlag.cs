using System.Collections;
using UnityEngine;

/// <summary>
/// The village flag. Every checkInterval seconds it looks for units of both teams within
/// SearchRadius of the flag (only x matters, as in the AI's capture zone). A team that is alone
/// there for secondsToChange takes one step: an enemy flag turns neutral, a neutral flag becomes
/// its own. Units of both teams, or none, hold the flag as it is and restart the count. Each
/// change moves the background pole, tells the AI managers, the money manager (capture pay), the
/// canvas (owner on the HUD, civils spawn and button) and the audio manager (capture music), then
/// raises OnFlagOwnerChanged.
/// </summary>
public class CaptureFlag : MonoBehaviour
{
    public static CaptureFlag instance;

    public enum VillageOwner
    {
        None,
        France,
        Russia
    }

    public VillageOwner villageOwner = VillageOwner.None;

    public UnityFlagStateEvent OnFlagOwnerChanged = new UnityFlagStateEvent();

    [SerializeField] private float searchRadius = 8f;
    [SerializeField] private float secondsToChange = 5f;
    [SerializeField] private float checkInterval = 1f;
    [Space]
    [SerializeField] private BackgroundFlagPole flagPole;

    public float FlagPositionX => transform.position.x;
    public float SearchRadius => searchRadius;

    /// <summary>
    /// The zone is tall enough to hold the whole battlefield strip, so only x decides.
    /// </summary>
    private const float zoneHeight = 20f;

    private readonly Collider2D[] found = new Collider2D[1];
    private int team1Layer;
    private int team2Layer;

    private VillageOwner holder = VillageOwner.None;
    private float holdTime;

    private void Awake()
    {
        instance = this;
        team1Layer = LayerMask.GetMask("Team1AZ");
        team2Layer = LayerMask.GetMask("Team2AZ");
    }

    private void Start()
    {
        StartCoroutine(CheckUnits());
    }

    private IEnumerator CheckUnits()
    {
        WaitForSeconds wait = new WaitForSeconds(checkInterval);

        while (true)
        {
            yield return wait;

            VillageOwner present = TeamAloneInZone();

            // A new lone team, or none, starts the count again.
            if (present != holder)
            {
                holder = present;
                holdTime = 0;
            }

            if (present == VillageOwner.None || present == villageOwner)
                continue;

            holdTime += checkInterval;

            if (holdTime >= secondsToChange)
            {
                holdTime = 0;
                ChangeOwner(villageOwner == VillageOwner.None ? present : VillageOwner.None);
            }
        }
    }

    private VillageOwner TeamAloneInZone()
    {
        Vector2 zone = new Vector2(searchRadius * 2, zoneHeight);

        bool team1Here = Physics2D.OverlapBoxNonAlloc(transform.position, zone, 0f, found, team1Layer) > 0;
        bool team2Here = Physics2D.OverlapBoxNonAlloc(transform.position, zone, 0f, found, team2Layer) > 0;

        if (team1Here == team2Here)
            return VillageOwner.None;

        return team1Here ? VillageOwner.France : VillageOwner.Russia;
    }

    private void ChangeOwner(VillageOwner newOwner)
    {
        VillageOwner oldOwner = villageOwner;
        villageOwner = newOwner;

        // One step of the pole takes as long as one step of the capture.
        flagPole.ChangeFlagTo(newOwner, secondsToChange);

        if (AI.AiManager.team1)
            AI.AiManager.team1.OnFlagOwnerChanged(oldOwner, newOwner);
        if (AI.AiManager.team2)
            AI.AiManager.team2.OnFlagOwnerChanged(oldOwner, newOwner);
        MoneyManager.instance.OwnerChanged(newOwner);
        CanvasManager.instance.ShowVillageOwner(newOwner);
        AudioManager.instance.PlayFlagCaptureSound(newOwner);

        OnFlagOwnerChanged.Invoke(newOwner);
    }
}
