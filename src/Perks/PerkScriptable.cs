/*
 * Defines one perk as an asset: its shop and pre-level prices, icon, name and description text,
 * team-2 availability and the perks it cannot be combined with. NewPerk turns the perkType enum
 * into a runtime Perk object, so the asset holds only data.
 */
using UnityEngine;


namespace Perks
{
    [CreateAssetMenu(fileName = "New Perk", menuName = "Managers/Perk")]
    public class PerkScriptable : ScriptableObject
    {
        /// <summary>
        /// Decides which class NewPerk creates.
        /// </summary>
        [SerializeField] private PerkType perkType;
        [SerializeField] private int priceInShop;
        [SerializeField] private int priceBeforeLevel;
        [Space]
        [SerializeField] private Sprite icon;
        [Space]
        [SerializeField] private string ruName;
        [SerializeField, TextArea] private string ruDesription;
        [SerializeField] private bool kekPerk;
        /// <summary>
        /// Defaults to true, so a new asset is offered to team 2 unless this is unticked.
        /// </summary>
        [SerializeField] private bool aviableForTeam2 = true;
        [SerializeField] private PerkScriptable[] notCompatiblePerks = new PerkScriptable[0];

        public int PriceInShop => priceInShop;
        public int PriceBeforeLevel => priceBeforeLevel;
        public Sprite Icon => icon;
        public string Name => ruName;
        public string Description => ruDesription;
        public bool EasterEggPerk => kekPerk;
        public bool AviableForTeam2 => aviableForTeam2;
        /// <summary>
        /// A null serialized array is replaced by a new empty one, so callers can loop without a
        /// null check.
        /// </summary>
        public PerkScriptable[] NotCompatiblePerks => notCompatiblePerks ?? new PerkScriptable[0];

        /// <summary>
        /// Each get builds a new object, so two reads give two independent perks. Several enum
        /// values share one class and differ only in the constructor argument, such as 1.5f versus
        /// 2f for IncreaseWoodInEngineerHand, or 5 versus 3 for the reload-time perks.
        /// </summary>
        public Perk NewPerk
        {
            get
            {
                switch(perkType)
                {
                    case PerkType.SpawnSquadOnLowHp:
                        return new SpawnSquadLowHpPerk();
                    case PerkType.Increase1_5WoodInEngineerBag:
                        return new IncreaseWoodInEngineerHand(1.5f);
                    case PerkType.Increase2WoodInEngineerBag:
                        return new IncreaseWoodInEngineerHand(2f);
                    case PerkType.DecreaseCanonReloadTime:
                        return new DecreaseFarCanonReloadTime(5);
                    case PerkType.DecreaseSmallCanonRelaodTime:
                        return new DecreaseFarCanonReloadTime(3);
                    case PerkType.SpawnShrapnelNearExplosion:
                        return new SpawnShrapnelNearExplosions();
                    case PerkType.ExplodeTrap:
                        return new ExplodeTrap();
                    case PerkType.DontKillTeamByExplosion:
                        return new ExplodeDontDamage();
                    case PerkType.DontKillTeamByShrapnel:
                        return new ShrapnelDontDamage();
                    case PerkType.GiantExplosion:
                        return new SetGiantExplosions();
                    case PerkType.FieldCanonMoreExplodeHp:
                        return new FieldCanonMoreHp();
                    case PerkType.TrapsDoubleHp:
                        return new TrapsDoubleUse();
                    case PerkType.ActivateTrapOnExplode:
                        return new ActivateTrapOnExplode();
                    case PerkType.DecreaseFieldCanonReloadTime:
                        return new DecreaseFieldCanonReloadTime(5);
                    case PerkType.DecreaseSmallFieldCanonReloadTime:
                        return new DecreaseFieldCanonReloadTime(3);
                    case PerkType.IncreaseFieldCanonSpeed:
                        return new IncreaseFieldCanonSpeed();
                    case PerkType.EngineersHiding:
                        return new EngineersHideMode();
                    case PerkType.SpawnSquadOnStart:
                        return new SpawnSquadOnStart();
                    case PerkType.SoldiersInstantExplodingOnDead:
                        return new SoldiersExplode();
                    case PerkType.GodRifles:
                        return new GodRifles();
                    case PerkType.ShowEnemyTraps:
                        return new ShowEnemyTraps();
                    case PerkType.CanonShootBetweenPoints:
                        return new ArtilleryShootBetweenPoints();
                    case PerkType.ShowSoldiersShootRange:
                        return new ShowSoldiersShootRange();
                }

                // Any perkType without a case logs an error and yields null, so each new enum
                // value needs its own case here.
                Debug.LogError("Указан не существующий перк");
                return null;
            }
        }
    }
}
