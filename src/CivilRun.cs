/*
 * Moves one fleeing civilian toward a destination at a slightly randomized speed and returns it to
 * the pool when it arrives. The destination comes either from Initialize or, if Initialize was not
 * called, from the first child's position in Start; Start destroys that child in both cases. A hit
 * marks the civilian dead, plays the death animation, then after a delay leaves a dead body in the
 * pool and returns the runner.
 */
using System.Collections;
using UnityEngine;

public class CivilRun : Killable
{

    [SerializeField]
    private float speed = 4;

    private Rigidbody2D rb;
    private Vector2 destination;
    private SpriteRenderer sr;
    private Animator anim;

    private bool hasDestination;

    // Start is called before the first frame update
    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();

        // Each runner animates at 70 to 100 percent of normal speed, so a crowd does not move in
        // step.
        anim.speed = Random.Range(0.7f, 1f);

        if (!hasDestination)
        {
            var dest = transform.GetChild(0);
            destination = dest.position;
        }

        speed += Random.Range(-0.25f, 0.25f);

        // Culling is complete while running so off-screen runners do not animate; a hit switches
        // it to AlwaysAnimate so the death animation plays.
        anim.cullingMode = AnimatorCullingMode.CullCompletely;

        if (destination.x > rb.position.x)
            sr.flipX = false;
        else
            sr.flipX = true;

        // The marker child is destroyed even after Initialize has set a destination, so it is used
        // at most once.
        Destroy(transform.GetChild(0).gameObject);
    }

    public void Initialize(Vector2 startPos, Vector2 target, int animIndex)
    {
        transform.position = startPos;
        IsAlive = true;

        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();

        anim.speed = Random.Range(0.7f, 1f);

        anim.cullingMode = AnimatorCullingMode.CullCompletely;
        anim.runtimeAnimatorController = GameManager.instance.GetCivilRunController(animIndex);

        destination = target;
        hasDestination = true;

        if (destination.x > transform.position.x)
            sr.flipX = false;
        else
            sr.flipX = true;
    }

    private void FixedUpdate()
    {
        if (IsAlive)
        {
            rb.position = Vector2.MoveTowards(rb.position, destination, speed * Time.fixedDeltaTime);
            sr.sortingOrder = CachedMath.GetSortingOrderByPosition(rb.position.y);
            // MoveTowards returns the target exactly once the remaining distance fits in one step,
            // so this equality is reached.
            if (rb.position == destination)
            {
                Pool.instance.ReturnCivilRun(gameObject);
            }
        }
    }

    public override void Shooted(bool canBeKilled)
    {
        if (!canBeKilled) return;
        if (IsAlive && gameObject.activeInHierarchy == true)
        {
            IsAlive = false;
            anim.SetTrigger("Dead");
            anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            StartCoroutine(KillAndCreateDeadBody());
            var xPos = transform.position.x;
            // Random.Range(0, 2) gives 0 or 1, so about half the hits on a visible runner play a
            // sound, panned by the offset from the camera's x.
            if (Random.Range(0, 2) == 1 && CachedMath.InCameraViewBig(xPos))
            {
                var pos = xPos - CachedMath.CameraPositionX;
                AudioManager.instance.PlayBulletHumanHit(in pos);
            }
        }
    }

    private IEnumerator KillAndCreateDeadBody()
    {
        // The death is counted at once, before the 2.5 second wait that leaves the corpse visible.
        AllSquadsController.instance.DeadPeople++;
        yield return CachedWaitTime.GetWaitTime(2.5f);
        Pool.instance.CreateDeadBody(rb.position, sr.sprite, sr.flipX);
        Pool.instance.ReturnCivilRun(gameObject);
    }
}
