/*
 * When the scene starts, this component waits two frames. It then adds an AiManager to its own
 * GameObject and runs it as the team 1 AI. The settings come from the fields shown in the
 * inspector. It can also set whether an existing team 2 AI may build engineers.
 */
using System.Collections;
using AI;
using UnityEngine;

public class Team1AiCreator : MonoBehaviour 
{
    [SerializeField]
    private float squadWaitTimeCoefficient = 0.5f;
    
    /// <summary>
    /// Range only limits the inspector slider; values set from code are not clamped.
    /// </summary>
    [SerializeField, Range(0.33f, 2)]
    private float aiSpawnRate = 0.66f;
    
    [SerializeField, Range(0.5f, 1.5f)]
    private float aiShootCoefficient = 1;

    [Space]
    [SerializeField]
    private bool team1CanCreateEngineers = true;

    [Space]
    [SerializeField]
    private bool canDefendBase = true;
    
    [SerializeField]
    private bool squadsCanGoBack = true;
    
    [Space]
    [SerializeField]
    private bool canControlSoldiers;

    [Space]
    [SerializeField]
    private bool canSpawnLineInfantry = true;
    
    [SerializeField]
    private bool canSpawnSnipers = true;
    
    [SerializeField]
    private bool canSpawnGrenadiers = true;
    
    [SerializeField]
    private bool canSpawnFieldCanons = true;
    
    [SerializeField]
    private bool team2CanCreateEngineers;

    private void Start()
    {
        StartCoroutine(CreateTeam1Ai());
    }

    private IEnumerator CreateTeam1Ai()
    {
        // Two frames of delay, so the code below runs after Start has been called on every object
        // loaded with the scene. MoveCamera.instance and AiManager.team2 are read only after this.
        yield return null;
        yield return null;
        MoveCamera.instance.CanControlSoldiers = canControlSoldiers;
        // Each run adds a new AiManager, so a GameObject with this component should start it only
        // once.
        var aiManager = gameObject.AddComponent<AiManager>();
        aiManager.Team1Ai = true;
        aiManager.SetNewAiSpawnRate(aiSpawnRate);
        aiManager.SetNewAiShootCoefficient(aiShootCoefficient);
        aiManager.WaitTimeCoefficient = squadWaitTimeCoefficient;
        aiManager.CanCreateEngineers = team1CanCreateEngineers;
        aiManager.CanCreatePvtSoldiers = canSpawnLineInfantry;
        aiManager.CanCreateSnipers = canSpawnSnipers;
        aiManager.CanCreateGrenadiers = canSpawnGrenadiers;
        aiManager.CanCreateCanons = canSpawnFieldCanons;
        aiManager.CanDefendBase = canDefendBase;
        aiManager.SquadCanGoBack = squadsCanGoBack;
        
        // This is a Unity object check, so a missing or destroyed team 2 manager is skipped and
        // its engineers setting is left as it was.
        if (AiManager.team2)
        {
            AiManager.team2.CanCreateEngineers = team2CanCreateEngineers;
        }
    }
}
