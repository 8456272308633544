/*
 * At initialization, sets ExplosiveManager's explosion damage value for the perk team's canon to a
 * fixed 3, and nothing is undone at level end.
 */
namespace Perks
{
    public class FieldCanonMoreHp : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            if (inTeam1)
            {
                ExplosiveManager.instance.DamageFromExplodeTeam1Canon = 3;
            }
            else
            {
                ExplosiveManager.instance.DamageFromExplodeTeam2Canon = 3;
            }
        }
    }
}
