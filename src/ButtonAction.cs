/*
 * Entry points for UI buttons and sliders. They pass each action on to the squad controller or to
 * team 1's building manager. Most squad handlers play the game click when the controller call
 * returns true and the "none" click when it returns false, so a failed action still gives audible
 * feedback. All three references are fetched in Start, so the handlers rely on Start having run
 * first.
 */
using UnityEngine;

public class ButtonAction : MonoBehaviour
{
    /// <summary>
    /// Cached from the singletons in Start. They are null before that.
    /// </summary>
    AllSquadsController squads;
    BuildingManager build;
    AudioManager audio;

    public void OnPvtAdd()
    {
        if (squads.PlusToInfantrySquad(InfantrySquadType.LineInfantry))
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    public void OnSniperAdd()
    {
        if (squads.PlusToInfantrySquad(InfantrySquadType.Snipers))
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    public void OnGrenadierAdd()
    {
        if (squads.PlusToInfantrySquad(InfantrySquadType.Grenadiers))
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    public void OnShotgunAdd()
    {
        if (squads.PlusToInfantrySquad(InfantrySquadType.Shotgun))
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    public void OnEngineerAdd()
    {
        if (squads.PlusToEngineerSquad())
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    /// <summary>
    /// Follows the same success and failure sound pattern when it asks the controller to prepare
    /// the cannon.
    /// </summary>
    public void OnCanonBackClick()
    {
        if(squads.PrepareCanonToShoot())
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    public void OnCanonSquadAdd()
    {
        if (squads.AddCanonSquad())
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }
    public void OnCanonArtillerySquadAdd()
    {
        if (squads.AddArtilleryCanonSquad())
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    /// <summary>
    /// ChangeTeam returns no result, so this handler always plays the game click.
    /// </summary>
    public void OnTeamChange()
    {
        squads.ChangeTeam();
        audio.PlayGameClick();
    }

    /// <summary>
    /// Does something only when the camera has not moved. It then disables squad spawning, passes
    /// -1 as the building index, and hides the button menu.
    /// </summary>
    public void OnDisableZoneClick()
    {
        if(MoveCamera.instance.CameraMoved == false)
        {
            squads.DisableSquadAndSpawn();
            build.SetCurrentObject(-1);
            ButtonMenuSelect.instance.HideButtons();
        }
    }

    public void SetUltra(int ultraIndex)
    {
        if (squads.SetCurrentUltra(ultraIndex))
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    public void SetCurrentBuildObject(int index)
    {
        build.SetCurrentObject(index);
        audio.PlayGameClick();
    }

    /// <summary>
    /// The slider callbacks pass their float value straight to the building manager and play no
    /// sound.
    /// </summary>
    public void SetGabionsCount(float count)
    {
        build.SetGabionsCount(count);
    }

    public void SetSpikesCount(float count)
    {
        build.SetSpikesCount(count);
    }
    public void SetSpikesInSpikeCount(float count)
    {
        build.SetSpikesInSpikesCount(count);
    }
    public void SetSandbagsCount(float count)
    {
        build.SetSandbagsCount(count);
    }
    public void SetGarbageCount(float count)
    {
        build.SetGarbageCount(count);
    }
    
    public void DisableSquadAndSpawn()
    {
        squads.DisableSquadAndSpawn();
    }

    public void OnCivilsAdd()
    {
        if(squads.PlusToCivilsSquad())
        {
            audio.PlayGameClick();
        }
        else
        {
            audio.PlayNoneClick();
        }
    }

    /// <summary>
    /// The click plays before the flag is set, whatever SetCurrentFlag does.
    /// </summary>
    public void OnFlagButtonClick(int flagType)
    {
        audio.PlayGameClick();
        squads.SetCurrentFlag(flagType);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Building always goes to team 1's manager, whichever team is currently selected.
        build = BuildingManager.team1;
        squads = AllSquadsController.instance;
        audio = AudioManager.instance;
    }
}
