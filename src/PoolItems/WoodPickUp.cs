/*
 * A pooled wood pickup. Collecting it adds woodAmount to the collecting team's wood and, for the
 * team in control, shows the wood icon and plays the log sound. Destroying it leaves a
 * destroyed-timber decal. The lifecycle, trigger and multiplayer handling come from SoldierPickUp.
 */
using UnityEngine;


namespace PoolItems
{
    public class WoodPickUp : SoldierPickUp
    {

        [SerializeField] private int woodAmount = 50;
        private SpriteRenderer spriteRenderer;
        public int WoodAmount { get
            {
                return woodAmount;
            }
            set
            {
                woodAmount = value;
            }
        }

        protected override void SpawnDestroyedSprite()
        {
            Pool.instance.AddDecal(EnviormentManager.instance.GetDestroyedVillageStuffSprite(
                VillageStuffType.TimberThreeSide), transform.position, false, Color.white);
        }

        public override void OnGetedFromPool(Vector3 position, bool byTeam1)
        {
            base.OnGetedFromPool(position, byTeam1);
            // Recomputed because the base call has just moved the pickup to a new y.
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
        }

        public void SetSprite(Sprite sprite)
        {
            // Needs spriteRenderer, which is only set in InializeOnStart, so call this only after
            // Initialize has run.
            spriteRenderer.sprite = sprite;
        }

        protected override void InializeOnStart()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
        }

        protected override void ReturnToPool()
        {
            Pool.instance.GetPool<WoodPickUp>().ReturnItem(this);
        }

        protected override void OnPickedUp(bool byTeam1)
        {
            Vector3 pickUpPosition = transform.position;
            // Feedback is limited to the controlling team, and the sound also to the wider camera
            // view. The wood count changes for either team.
            if (byTeam1 == AllSquadsController.instance.CurrentTeamIs1)
            {
                LevelSettings.instance.GetTeamManager(byTeam1).ActivateWoodIcon(pickUpPosition);

                if (CachedMath.InCameraViewBig(pickUpPosition.x))
                    AudioManager.instance.PlayWoodLogsSound();
            }

            // The amount is credited before the pickup returns to its pool.
            LevelSettings.instance.GetTeamManager(byTeam1).ChangeWoodCount(woodAmount);
            ReturnToPool();
        }
    }
}
