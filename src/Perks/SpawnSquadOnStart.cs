/*
 * Spawns one random infantry squad of 25 at the team's start x and height -3 when the perk
 * initializes.
 */
using UnityEngine;

namespace Perks
{
    public class SpawnSquadOnStart : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            var controller = AllSquadsController.instance;

            // In multiplayer, only the side whose CurrentTeamIs1 matches the perk's team spawns,
            // and it uses SpawnSquadDelayed with a 5f argument instead of spawning at once.
            if (initializedFromMultiplayer && inTeam1 != controller.CurrentTeamIs1)
            {
                return;
            }

            var type = (InfantrySquadType)Random.Range(0, 4);
            var xPos = inTeam1 ? LevelSettings.instance.Team1StartPos : LevelSettings.instance.Team2StartPos;
            var pos = new Vector2(xPos, -3);

            if (!initializedFromMultiplayer)
            {
                controller.InstantiateSquad(type, inTeam1, 25, true, true, true, pos, false, false, false);
            }
            else
            {
                controller.SpawnSquadDelayed(type, inTeam1, 25, true, true, true, pos, false, false, false, 5f);
            }
        }
    }
}
