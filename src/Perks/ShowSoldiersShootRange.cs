using UnityEngine;

namespace Perks
{
    /// <summary>
    /// While one of the player's soldier squads is selected, a semi-transparent strip under its
    /// shoot-range zone shows how far the squad shoots. The strip follows the zone and takes each
    /// new range the squad reports.
    /// </summary>
    public class ShowSoldiersShootRange : Perk
    {
        private const float StripHeight = 0.5f;

        private SelectedSquads selectedSquads;
        private SquadScript shownSquad;
        private Transform strip;

        protected override void OnInitialize()
        {
            AllSquadsController controller = AllSquadsController.instance;
            // Only the player selects squads, so the other team's copy of the perk shows nothing.
            if (inTeam1 != controller.CurrentTeamIs1)
            {
                return;
            }

            selectedSquads = controller.SelectedSquads;
            selectedSquads.squadChanged += OnSquadChanged;
        }

        public override void LevelEnded()
        {
            if (selectedSquads != null)
            {
                selectedSquads.squadChanged -= OnSquadChanged;
            }
            OnSquadChanged(null);
        }

        /// <summary>
        /// Null means the selection was cleared; canons and civilians have no soldiers' range.
        /// </summary>
        private void OnSquadChanged(ISquadShootInfo squad)
        {
            if (shownSquad != null)
            {
                shownSquad.RangeChanged -= OnRangeChanged;
            }

            shownSquad = squad as SquadScript;
            if (shownSquad == null || shownSquad.ShootRangeTransform == null)
            {
                shownSquad = null;
                if (strip != null)
                {
                    strip.gameObject.SetActive(false);
                }
                return;
            }

            // The strip dies with the squad it was under, so it is made again when needed.
            if (strip == null)
            {
                strip = CreateStrip();
            }

            strip.SetParent(shownSquad.ShootRangeTransform);
            strip.localPosition = Vector3.zero;
            OnRangeChanged(shownSquad.ShootRange);
            strip.gameObject.SetActive(true);
            shownSquad.RangeChanged += OnRangeChanged;
        }

        /// <summary>
        /// The range is the zone's full width, centred on the zone: a range of 20 reaches 10 units
        /// to each side.
        /// </summary>
        private void OnRangeChanged(float range)
        {
            strip.localScale = new Vector3(range, StripHeight, 1f);
        }

        private Transform CreateStrip()
        {
            GameObject gameObject = new GameObject("Shoot Range", typeof(SpriteRenderer));
            SpriteRenderer render = gameObject.GetComponent<SpriteRenderer>();
            Texture2D texture = Texture2D.whiteTexture;
            // One texture is one unit, so the scale is the size in units.
            render.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), texture.width);
            render.color = CachedColors.semiTransperent;
            render.sortingOrder = CachedMath.GetSortingOrderForBackgroundOnGround(0f);
            return gameObject.transform;
        }
    }
}
