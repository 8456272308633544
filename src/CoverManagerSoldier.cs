/*
 * Links a soldier to one slot of a CoverManager. Awake binds to the parent's GeneralSettings, and
 * Start sets the team layer and index. TryGoToCover claims a slot and redirects the soldier, while
 * TryResetCover or OnDead releases it.
 */
using UnityEngine;

public class CoverManagerSoldier : MonoBehaviour
{
    [SerializeField] protected int coverIndex = -1;
    [SerializeField] protected CoverManager cover;
    protected GeneralSettings GeneralSoldierScript;
    /// <summary>
    /// 1 for team 1 and -1 otherwise; passed to GetWorldPositionToCover to pick the slot position.
    /// </summary>
    protected int teamIndex = 1;
    private GameObject Soldier;
    [SerializeField, Space] private bool setUnfindableLayer;

    public Vector2 TargetToMove => GeneralSoldierScript.TargetToMove;

    private void Awake()
    {
        coverIndex = -1;
        // Requires a parent GameObject with a GeneralSettings component.
        Soldier = transform.parent.gameObject;
        GeneralSoldierScript = Soldier.GetComponent<GeneralSettings>();
        GeneralSoldierScript.ThisCoverManager = this;
    }

    private void Start()
    {
        Initialize();
    }

    public Vector2 CoverPosition
    {
        get
        {
            // Returns the zero vector when no valid slot is held.
            if (cover != null && coverIndex >= 0 && coverIndex < cover.CoverPositionCount)
            {
                return cover.GetWorldPositionToCover(coverIndex, teamIndex);
            }
            return default;
        }
    }

    protected virtual void SetSoldierTargetToMove()
    {
        GeneralSoldierScript.FinalPosition = cover.GetWorldPositionToCover(coverIndex, teamIndex);
        GeneralSoldierScript.TargetToMove = GeneralSoldierScript.FinalPosition;
    }

    public bool TryGoToCover(CoverManager possibleCover, Vector2 soldierPosition)
    {
        // Uses the same 10-unit window and checks as AllCoversManager's search, then lets the
        // cover pick the slot; -1 means it refused.
        if (CachedMath.PositionInBounds(soldierPosition.x, possibleCover.PositionX, 10f) &&
            possibleCover.HasFreeCover && possibleCover.SoldierPositionInCover(soldierPosition))
        {
            coverIndex = possibleCover.TryAddSoldierToCover(this);
            if (coverIndex != -1)
            {
                cover = possibleCover;
                SetSoldierTargetToMove();
                GeneralSoldierScript.HasFullCover = true;
                return true;
            }
        }
        return false;
    }

    public void TryResetCover()
    {
        // Only a valid slot is released; the cover reference is cleared either way.
        if (cover != null && coverIndex >= 0 && coverIndex < cover.CoverPositionCount)
        {
            cover.RemoveSoldierFromCover(coverIndex);
            coverIndex = -1;
        }
        cover = null;
    }

    public void OnDead()
    {
        TryResetCover();
    }

    public void Initialize()
    {
        int layer;
        if (Soldier.CompareTag("Team1"))
        {
            layer = setUnfindableLayer ? LayerMask.NameToLayer("Team1AZSoldier") : LayerMask.NameToLayer("Team1AZ");
            teamIndex = 1;
        }
        else
        {
            layer = setUnfindableLayer ? LayerMask.NameToLayer("Team2AZSoldier") : LayerMask.NameToLayer("Team2AZ");
            teamIndex = -1;
        }
        this.gameObject.layer = layer;
        // When the soldier opts out of cover zones, the component removes itself after setting the
        // layer.
        if (GeneralSoldierScript.deactivateCoverZone)
        {
            Destroy(this);
        }
    }
}
