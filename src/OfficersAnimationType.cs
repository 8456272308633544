/*
 * At Start, sets an officer Animator's pose from standType through the Ball and Battle bool
 * parameters. IdleMap only clears Ball, and Battle sets Battle without touching Ball. Optionally
 * it also sets the HeadType integer and a sorting order taken from the vertical position.
 */
using UnityEngine;

public class OfficersAnimationType : MonoBehaviour
{
    [SerializeField] private StandType standType = default;

    [SerializeField] private bool setSortingOrder = false;

    [Header("Задать тип головы, если есть возможность")]
    [SerializeField] private bool setHeadType;
    [SerializeField] private int headType;

    private Animator anim;

    private void Start()
    {
        anim = GetComponent<Animator>();

        switch (standType)
        {
            case StandType.IdleMap:
                anim.SetBool("Ball", false);
                break;
            case StandType.Ball:
                anim.SetBool("Ball", true);
                break;
            case StandType.Battle:
                anim.SetBool("Battle", true);
                break;
        }

        // HeadType is written only when setHeadType is on; otherwise the Animator keeps its own
        // value.
        if (setHeadType)
            anim.SetInteger("HeadType", headType);

        if (setSortingOrder)
            GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
    }

    private enum StandType
    {
        IdleMap,
        Ball,
        Battle
    }
}
