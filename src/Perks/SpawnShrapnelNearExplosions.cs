/*
 * Adds shrapnel kills around every cannon explosion of the perk's team. It subscribes to that
 * team's ExplosiveManager event on initialization and unsubscribes in LevelEnded, so both calls
 * must reach the same instance.
 */
using UnityEngine;

namespace Perks
{
    public class SpawnShrapnelNearExplosions : Perk
    {
        private ExplosiveManager explosive;

        protected override void OnInitialize()
        {
            explosive = ExplosiveManager.instance;

            if(inTeam1)
                explosive.OnCanonExplosionTeam1.AddListener(OnCanonHitExploded);
            else
                explosive.OnCanonExplosionTeam2.AddListener(OnCanonHitExploded);
        }

        public override void LevelEnded()
        {
            if(inTeam1)
                explosive.OnCanonExplosionTeam1.RemoveListener(OnCanonHitExploded);
            else
                explosive.OnCanonExplosionTeam2.RemoveListener(OnCanonHitExploded);
        }

        private void OnCanonHitExploded(Vector2 explodePosition)
        {
            var pointX = (int)explodePosition.x;
            var pointY = (int)explodePosition.y;

            // Seeds Unity's shared Random from the truncated position, which also resets the
            // sequence for every other Random user. Example: (3.7, 2.2) gives 3 and 2, so seed
            // 1000 + 6 + 3 + 2 = 1011.
            Random.InitState(1000 + pointX * pointY + pointX + pointY);

            // The integer Range excludes its maximum, giving 7 to 13 pieces.
            var shrapnelCount = Random.Range(7, 14);
            Vector2 randomPosition = new Vector2();

            for (int i = 0; i < shrapnelCount; i++)
            {
                randomPosition.x = explodePosition.x + Random.Range(-5f, 5f);
                randomPosition.y = explodePosition.y = Random.Range(-6.5f, 2f);

                explosive.ShrapnelKill(randomPosition, inTeam1, false);
            }
        }
    }
}
