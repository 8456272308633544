/*
 * A pooled coin pickup. Collecting it credits coinsAmount to the collecting team's money, and
 * destroying it leaves a coin decal. SoldierPickUp runs the trigger, multiplayer and pool flow and
 * calls these overrides.
 */
using UnityEngine;


namespace PoolItems
{
    public class CoinsPickUp : SoldierPickUp
    {
        [SerializeField] private int coinsAmount = 50;
        private SpriteRenderer spriteRenderer;
        public int CoinsAmount
        {
            get
            {
                return coinsAmount;
            }
            set
            {
                coinsAmount = value;
            }
        }

        protected override void SpawnDestroyedSprite()
        {
            Pool.instance.AddDecal(EnviormentManager.instance.DestroyedCoinPickUpSprite, transform.position, 
                false, Color.white);
        }

        protected override void InializeOnStart()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
        }

        protected override void ReturnToPool()
        {
            Pool.instance.GetPool<CoinsPickUp>().ReturnItem(this);
        }

        protected override void OnPickedUp(bool byTeam1)
        {
            Vector3 pickUpPosition = transform.position;
            // The icon and sound play only for the team currently in control, and the sound only
            // when the pickup is inside the wider camera view. The money is credited to either
            // team.
            if (byTeam1 == AllSquadsController.instance.CurrentTeamIs1)
            {
                LevelSettings.instance.GetTeamManager(byTeam1).ActivateCoinIcon(pickUpPosition);

                if (CachedMath.InCameraViewBig(pickUpPosition.x))
                    AudioManager.instance.PlayCoinsSound();
            }

            LevelSettings.instance.GetTeamManager(byTeam1).ChangeMoneyCount(coinsAmount);
            ReturnToPool();
        }

        public override void OnGetedFromPool(Vector3 position, bool byTeam1)
        {
            base.OnGetedFromPool(position, byTeam1);
            // The base call has just moved the object, so the sorting order is recomputed for the
            // new y.
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
        }
    }
}
