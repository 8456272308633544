using System.Collections;
using UnityEngine;

/// <summary>
/// Cover with fixed hide slots around its centre, at most one soldier per slot. Its bounds are a
/// rectangle of coverSize centred on the object. It registers with AllCoversManager one frame after
/// Start.
/// </summary>
public class CoverManager : MonoBehaviour
{
    [SerializeField] private bool hasFreeCover = true;
    [SerializeField] private bool hasSoldiersInCover;
    [SerializeField] private Vector2 coverSize = new Vector2(1f, 1f);
    private Vector2 position;
    private Vector2 topLeftPosition;
    private Vector2 bottomRightPosition;

    [Space]
    [SerializeField] private Vector3[] PositionsToHide = default;
    [SerializeField] private CoverManagerSoldier[] soldiersInCover = default;
    public bool HasFreeCover => hasFreeCover;
    public bool HasSoldiersInCover => hasSoldiersInCover;

    /// <summary>
    /// Центр всего укрытия
    /// </summary>
    public Vector2 Position => position;
    public float PositionX => position.x;

    /// <summary>
    /// Количество позиций в укрытиях
    /// </summary>
    public int CoverPositionCount => PositionsToHide.Length;

    /// <summary>
    /// Проверка на солдат в укрытии. Убирайте, если укрытия не нужны
    /// </summary>
    public void CheckSoldiersInCover()
    {
        if (!HasSoldiersInCover)
            return;

        // Frees every slot whose soldier's TargetToMove now lies outside the cover rectangle, and the
        // soldier lets go of its index, so his death later frees nothing.
        for (int i = 0; i < soldiersInCover.Length; i++)
        {
            if (soldiersInCover[i] != null && !SoldierPositionInCover(soldiersInCover[i].TargetToMove) )
            {
                soldiersInCover[i].TryResetCover();
            }
        }
    }


    /// <summary>
    /// Посчитать позицию солдата на поле, чтобы он занял своё укрытие. Возвращает мировую позицию
    /// </summary>
    /// <param name="coverIndex">Индекс укрытия</param>
    /// <param name="teamIndex">Индекс команды</param>
    /// <returns></returns>
    public Vector2 GetWorldPositionToCover(int coverIndex, int teamIndex)
    {
        // teamIndex scales only the x offset. With position (10, 0) and offset (0.5, 0.2),
        // teamIndex 1 gives (9.5, 0.2) and teamIndex -1 gives (10.5, 0.2).
        return new Vector2(position.x - teamIndex * PositionsToHide[coverIndex].x, position.y + PositionsToHide[coverIndex].y);
    }

    /// <summary>
    /// Заполнить первое свободное место в укрытии, возвращает индекс этого места
    /// </summary>
    /// <param name="soldier">Солдат, который заходит в укрытие</param>
    /// <returns></returns>
    public int TryAddSoldierToCover(CoverManagerSoldier soldier)
    {
        // Takes the first empty slot and returns its index, or -1 when every slot is taken.
        for (int i = 0; i < PositionsToHide.Length; i++)
        {
            if (soldiersInCover[i] == null)
            {
                soldiersInCover[i] = soldier;
                CalculateFreeCovers();

                hasSoldiersInCover = true;
                return i;
            }
        }

        return -1;
    }

    public void RemoveSoldierFromCover(int index)
    {
        if (index < 0 || index >= PositionsToHide.Length)
        {
            throw new System.ArgumentOutOfRangeException("Cover index out of range");
        }

        index = Mathf.Clamp(index, 0, PositionsToHide.Length - 1);
        soldiersInCover[index] = null;
        CalculateSoldiersInCover();
        // A slot was just emptied, so a free slot now exists without a rescan.
        hasFreeCover = true;
    }

    public bool SoldierPositionInCover(Vector2 soldierPosition)
    {
        // y grows upward, so the top edge has the larger y. All four edges count as inside.
        return (topLeftPosition.x <= soldierPosition.x && soldierPosition.x <= bottomRightPosition.x
            && topLeftPosition.y >= soldierPosition.y && soldierPosition.y >= bottomRightPosition.y);
    }


    private void Start()
    {
        // This replaces the serialized array with empty slots, one per hide position. Bounds are
        // fixed from the position here: with (4, 2) and size (1, 1), topLeft is (3.5, 2.5) and
        // bottomRight is (4.5, 1.5).
        soldiersInCover = new CoverManagerSoldier[PositionsToHide.Length];
        position = transform.position;
        topLeftPosition = new Vector2(position.x - coverSize.x / 2, position.y + coverSize.y / 2);
        bottomRightPosition = new Vector2(topLeftPosition.x + coverSize.x, topLeftPosition.y - coverSize.y);
        CalculateFreeCovers();
        CalculateSoldiersInCover();

        StartCoroutine(LateStart());
    }

    private IEnumerator LateStart()
    {
        // Registration waits one frame, so it happens after the Start calls of the first frame.
        yield return null;

        AllCoversManager.instance.AddCover(this);
    }

    public void CoverDestroyed()
    {
        AllCoversManager.instance.RemoveCover(this);
        // This destroys only this component; the GameObject stays.
        Destroy(this);
    }

    private void CalculateFreeCovers()
    {
        hasFreeCover = false;
        for (int i = 0; i < soldiersInCover.Length; i++)
        {
            if (soldiersInCover[i] == null)
            {
                hasFreeCover = true;
                break;
            }
        }
    }

    public void CalculateSoldiersInCover()
    {
        hasSoldiersInCover = false;
        for (int i = 0; i < soldiersInCover.Length; i++)
        {
            if (soldiersInCover[i] != null)
            {
                hasSoldiersInCover = true;
                break;
            }
        }
    }
}
