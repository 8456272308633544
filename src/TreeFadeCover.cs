/*
 * Makes a tree sprite semi-transparent while a unit of the current team stands inside a box over
 * it, and opaque again once none does. After a one-frame delay the tree registers with
 * TreeFadeManager, which calls RenderUpdate every frame and CheckForSoldiersBehind on a rotating
 * few trees. The check flips the fade direction only when occupancy changes, and TreeDestroyed
 * unregisters and removes the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TreeFadeCover : MonoBehaviour
{
    private AllSquadsController allSquads;

    [SerializeField]
    private Vector2 size = new Vector2(2.2f, 2.2f);
    [SerializeField]
    private Vector2 offset = new Vector2(0f, 2.1f);

    private Vector2 position;
    private Vector2 topLeftPosition;
    private Vector2 bottomRightPosition;

    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Cached Transform; this field hides the inherited transform property.
    /// </summary>
    private Transform transform;

    /// <summary>
    /// Fade progress from 0 to 1; a value above 1 means the current fade has finished.
    /// </summary>
    private float t = 1f;
    private Color fadedColor;
    private Color unfadedColor;
    private Color fromColor;
    private Color targetColor;

    [Space]
    [SerializeField]
    private bool hasSoldierBehind;

    void Start()
    {
        transform = GetComponent<Transform>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // The box is centered offset above the pivot: at pivot (10, 0) with the defaults it spans
        // x 8.9 to 11.1 and y 1.0 to 3.2.
        position = (Vector2)transform.position + offset;

        topLeftPosition = new Vector2(position.x - size.x / 2, position.y + size.y / 2);
        bottomRightPosition = new Vector2(position.x + size.x / 2, position.y - size.y / 2);

        StartCoroutine(LateStart());

    }
    private IEnumerator LateStart()
    {
        // Waits one frame before reading the singletons and registering.
        yield return null;
        allSquads = AllSquadsController.instance;

        unfadedColor = spriteRenderer.color;
        fadedColor = unfadedColor;
        // The faded state keeps the tint and lowers alpha to 0.6.
        fadedColor.a = 0.6f;

        // Starting from faded toward unfaded with t = 1 makes the first RenderUpdate just settle
        // on the unfaded color.
        fromColor = fadedColor;
        targetColor = unfadedColor;

        TreeFadeManager.instance.AddNewTree(this);

    }

    public void TreeDestroyed()
    {
        if (TreeFadeManager.instance != null)
        {
            TreeFadeManager.instance.RemoveTree(this);

        }
        StopAllCoroutines();
        Destroy(this);
    }

    public void RenderUpdate(float deltaTime)
    {
        if (t <= 1f)
        {
            spriteRenderer.color = Color.Lerp(fromColor, targetColor, t);
            // t rises by elapsed seconds, so a full fade takes one second.
            t += deltaTime;
            if (t >= 1f)
            {
                // Snaps to the exact target, since the last lerp step may fall short of 1.
                spriteRenderer.color = targetColor;
            }
        }

    }
    public void CheckForSoldiersBehind()
    {
        bool team1 = allSquads.CurrentTeamIs1;
        SquadCivils civils = allSquads.GetCivilSquadByTeam1(team1);
        SquadEngineer engineers = SquadEngineer.GetSquadByTeam(team1);

        if (HasSoldiersBehind(allSquads.currentTeamInfantrySquads) ||
            HasCanonBehind(allSquads.GetTeamCanonSquads(team1)) ||
            (civils != null && HasCivilsBehind(civils)) ||
            (engineers != null && HasEngineersBehind(engineers)))
        {
            // Only a change in occupancy triggers a fade, so repeated checks while a unit stays do
            // not restart it.
            if (!hasSoldierBehind)
            {
                SoldierEntered();
            }
        }
        else if (hasSoldierBehind)
        {
            SoldierExited();
        }
    }
    private bool HasSoldiersBehind(SoldiersSquadInfo[] allInfantrySquads)
    {
        for (int i = 0; i < allInfantrySquads.Length; i++)
        {
            SoldiersSquadInfo squad = allInfantrySquads[i];

            for (int k = squad.Count - 1; k >= 0; k--)
            {
                SquadScript currentSquad = squad[k];
                if (currentSquad == null) continue;

                if (currentSquad.initializationFinished)
                {
                    // Coarse filter on the squad center before each member is tested against the
                    // box.
                    if (CachedMath.PositionInBounds(currentSquad.ActualCenterOfSquadX(), position.x, size.x * 2))
                    {
                        int soldiersCount = currentSquad.Soldiers.Count;

                        for (int j = 0; j < soldiersCount; j++)
                        {
                            if (PositionInsideFadeZone(currentSquad.Soldiers[j].Position)) return true;
                        }

                        if (currentSquad.officer)
                        {
                            if (PositionInsideFadeZone(currentSquad.officer.Position)) return true;
                        }

                        if (currentSquad.flagman)
                        {
                            if (PositionInsideFadeZone(currentSquad.flagman.Position)) return true;
                        }

                        if (currentSquad.fleitman)
                        {
                            if (PositionInsideFadeZone(currentSquad.fleitman.Position)) return true;
                        }
                    }

                }

            }
        }
        return false;
    }
    public bool HasEngineersBehind(SquadEngineer squad)
    {
        int engineersCount = squad.EngineersCount;
        List<Engineer> engineers = squad.Engineers;

        for (int i = 0; i < engineersCount; i++)
        {
            Engineer engineer = engineers[i];
            if (engineer == null) continue;
            // Civilians and engineers use their local position and a wider filter of four box
            // widths.
            Vector2 pos = engineer.transform.localPosition;

            if (CachedMath.PositionInBounds(pos.x, position.x, size.x * 4))
            {
                if (PositionInsideFadeZone(pos)) return true;
            }
        }

        return false;
    }
    private bool HasCivilsBehind(SquadCivils civils)
    {
        for (int i = 0, civilsCount = civils.civilians.Count; i < civilsCount; i++)
        {
            Civilian civilian = civils.civilians[i];
            if (civilian == null) continue;
            Vector2 pos = civilian.transform.localPosition;

            if (CachedMath.PositionInBounds(pos.x, position.x, size.x * 4))
            {
                if (PositionInsideFadeZone(pos)) return true;
            }
        }

        return false;
    }
    private bool HasCanonBehind(CanonSquadsInfo canons)
    {
        for (int i = canons.Count - 1; i >= 0; i--)
        {
            CanonSquad canon = canons[i];
            if (canon == null) continue;

            if (PositionInsideFadeZone(canon.GetCanonPosition())) return true;
        }
        return false;
    }
    private bool PositionInsideFadeZone(Vector2 targetPosition)
    {
        // Top-left holds the smaller x and the larger y, so the test keeps x between the left and
        // right edges and y between the bottom and top, with edges included.
        return topLeftPosition.x <= targetPosition.x && targetPosition.x <= bottomRightPosition.x &&
            topLeftPosition.y >= targetPosition.y && targetPosition.y >= bottomRightPosition.y;
    }
    private void SoldierEntered()
    {
        hasSoldierBehind = true;
        FlipT();
    }
    private void SoldierExited()
    {
        hasSoldierBehind = false;
        FlipT();
    }
    private void FlipT()
    {
        // Reversing progress keeps the color continuous: at t = 0.3, lerp(from, to, 0.3) equals
        // lerp(to, from, 0.7) after the swap, so a fade interrupted midway turns back from where
        // it is.
        t = 1f - Mathf.Clamp01(t);

        Color c = targetColor;
        targetColor = fromColor;
        fromColor = c;
    }
}
