/*
 * Sets the start hit points of the perk's team's traps in Pool to 2 on initialization; LevelEnded
 * leaves the value set.
 */
namespace Perks
{
    public class TrapsDoubleUse : Perk
    {
        public override void LevelEnded()
        {
            
        }

        protected override void OnInitialize()
        {
            if (inTeam1)
                Pool.instance.TrapsStartHpTeam1 = 2;
            else
                Pool.instance.TrapsStartHpTeam2 = 2;
        }
    }
}
