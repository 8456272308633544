/*
 * Spawns a random infantry squad at the team's start x and a random height each time that team's
 * SoldiersBase raises BaseHited. It subscribes on initialization and unsubscribes in LevelEnded;
 * both steps are skipped when the base is null.
 */
using UnityEngine;

namespace Perks
{
	[System.Serializable]
	public class SpawnSquadLowHpPerk : Perk
	{
		private SoldiersBase soldiersBase;

		protected override void OnInitialize()
		{
			soldiersBase = inTeam1 ? SoldiersBase.team1 : SoldiersBase.team2;

			if (soldiersBase != null)
			{
				soldiersBase.BaseHited.AddListener(OnBaseHited);
			}
		}

		public override void LevelEnded()
		{
			if (soldiersBase != null)
			{
				soldiersBase.BaseHited.RemoveListener(OnBaseHited);
			}
		}

		private void OnBaseHited()
		{
			var controller = AllSquadsController.instance;

			if (controller == null)
				return;

			// In multiplayer, only the side whose CurrentTeamIs1 matches the perk's team spawns.
			if (initializedFromMultiplayer && inTeam1 != controller.CurrentTeamIs1)
			{
				return;
			}

			var type = RandomSquadType;
			var countInSquad = 0;
			Vector2 pos = new Vector2(0, Random.Range(-5f, 2f));

			pos.x = inTeam1 ? LevelSettings.instance.Team1StartPos : LevelSettings.instance.Team2StartPos;

			// Range(0, 4) yields 0 to 3. A first roll other than LineInfantry is rolled once more,
			// which raises LineInfantry's chance from 1/4 to 7/16 when it is one of those four
			// values.
			if (type != InfantrySquadType.LineInfantry)
				type = RandomSquadType;

			// The integer Range excludes its maximum, so line infantry gets 18 to 25 soldiers and
			// shotgunners 10 to 18.
			switch (type)
			{
				case InfantrySquadType.LineInfantry:
					countInSquad = Random.Range(18, 26);
					break;
				case InfantrySquadType.Snipers:
					countInSquad = Random.Range(14, 18);
					break;
				case InfantrySquadType.Grenadiers:
					countInSquad = Random.Range(12, 15);
					break;
				case InfantrySquadType.Shotgun:
					countInSquad = Random.Range(10, 19);
					break;
				default:
					Debug.LogError("Указан недопустимый тип отряда");
					countInSquad = Random.Range(15, 25);
					break;
			}

			controller.InstantiateSquad(type, inTeam1, countInSquad, true, true, RandomBool, pos, false, false, false);
		}

		private InfantrySquadType RandomSquadType
		{
			get
			{
				return (InfantrySquadType)Random.Range(0, 4);
			}
		}

        private bool RandomBool
        {
            get => Random.Range(0, 2) == 1;
        }
    }
}
