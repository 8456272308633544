/*
 * A cow that wanders inside a CowYard, runs off when scared and leaves a fading body when killed.
 * The yard calls SetProperties right after spawning it, which caches the components every other
 * method uses. The yard then drives it each physics step through CustomFixedUpdate. A cow is
 * either walking to targetToMove, idling until chillTime reaches timeToChill, or, once scared,
 * running to a level edge where it is removed. Both TotalDestroy and Eliminate clear isAlive
 * first, so the yard is told of each cow's death once.
 */
using UnityEngine;
using System.Collections;

public class Cow : Destroyable
{
    private readonly static Color deadColor = CachedColors.deadBody;
    private readonly static Color normalColor = CachedColors.white;

    private readonly static int a_dead = Animator.StringToHash("dead");
    private readonly static int a_walk = Animator.StringToHash("walk");
    public readonly static int a_waitType = Animator.StringToHash("waitType");

    private float speed = 1f;
    [SerializeField]
    private float walkSpeed = 1f;
    [SerializeField]
    private float runSpeed = 4f;

    private Vector2 targetToMove;

    private bool isMoving;

    private bool isScared;

    private bool isAlive = true;

    private Rigidbody2D _rigidbody2D;
    private SpriteRenderer _spriteRenderer;
    private Animator _animator;

    private CowYard cowYard;

    private float timeToChill;
    private float chillTime;

    private Transform collidedTransformParent;

    public Vector2 Position
    {
        get
        {
            return _rigidbody2D.position;
        }
    }

    public float TimeToChill
    {
        get
        {
            return timeToChill;
        }

        set
        {
            timeToChill = value;
        }
    }

    public void CustomFixedUpdate(float deltaTime)
    {
        // The first branch steps toward the target by speed * deltaTime. The else branch runs once
        // the cow has arrived or is idle.
        if (isMoving && _rigidbody2D.position != targetToMove)
        {
            _rigidbody2D.MovePosition(Vector2.MoveTowards(_rigidbody2D.position, targetToMove, speed * deltaTime));
            SetSortingOrder();
        }
        else
        {
            if (!isScared)
            {
                // A walk has just ended: there is one chance in three to moo, since the int
                // Range(0, 3) yields 0, 1 or 2. Then the cow switches to idling.
                if (isMoving)
                {
                    if (Random.Range(0, 3) == 2)
                    {
                        TryPlayMooSound();
                    }
                    StopMove();
                }
    
                chillTime += deltaTime;
                if (chillTime >= timeToChill)
                {
                    // Picks a new wander target within two units of the current height, so idle
                    // cows drift sideways more than up or down.
                    MoveTo(cowYard.GetRandomPostionInYardNearY(_rigidbody2D.position.y));   
                }
            }
            else TotalDestroy();
        }
    }

    public void TeleportTo(Vector2 position)
    {
        _rigidbody2D.MovePosition(position);
        _spriteRenderer.flipX = Random.Range(0, 2) == 1;
        StopMove();
        SetSortingOrder();
    }

    public void MoveTo(Vector2 position)
    {
        isMoving = true;
        targetToMove = position;
        // Faces the sprite toward the direction of travel.
        _spriteRenderer.flipX = targetToMove.x < _rigidbody2D.position.x;
        _animator.SetBool(a_walk, true);
    }

    public void Scare(Vector2 scarePosition)
    {
        isScared = true;
        bool onleftSideFromScare = _rigidbody2D.position.x < scarePosition.x;

        // The escape target is 100 units straight away from the scare point, clamped to the level
        // box. If y lands above -4, it is re-rolled within -4..2.
        Vector2 scareDir = (_rigidbody2D.position - scarePosition).normalized;

        float screenRightBorder = LevelSettings.instance.CameraEndPose + 40;

        targetToMove = _rigidbody2D.position + scareDir * 100;
        targetToMove.x = Mathf.Clamp(targetToMove.x, -40, screenRightBorder);
        targetToMove.y = Mathf.Clamp(targetToMove.y, -15, 2);
        if (targetToMove.y > -4)
        {
            targetToMove.y = Random.Range(-4f, 2f);
        }

        // These checks always leave x on a border: -40 for a cow left of the blast, and
        // screenRightBorder for one right of or level with it. Example: a cow at (10, 0) and a
        // blast at (12, 0) give the target (-90, 0); x clamps to -40, and y is re-rolled within
        // -4..2.
        if (targetToMove.x > -40 && onleftSideFromScare)
        {
            targetToMove.x = -40;
        }
        else if (targetToMove.x < screenRightBorder && !onleftSideFromScare)
        {
            targetToMove.x = screenRightBorder;
        }
        
        // The running speed and faster animation last until the cow is removed.
        speed = runSpeed;
        _animator.speed = Random.Range(1.8f, 2.2f);
        MoveTo(targetToMove);
    }

    /// <summary>
    /// Fetches the components, then scales walkSpeed and runSpeed in place by 0.8 to 1.2, so each
    /// call compounds that factor. Sets a random grey tint and animation speed.
    /// </summary>
    public void SetProperties(CowYard yard, RuntimeAnimatorController controller,Vector2 moveToPosition, bool canChillAtStart)
    {
        cowYard = yard;
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();

        targetToMove = _rigidbody2D.position;
        _animator.runtimeAnimatorController = controller;
        _spriteRenderer.flipX = Random.Range(0, 2) == 1;
        float colorChange = Random.Range(0.85f, 1f);
        _spriteRenderer.color = new Color(colorChange, colorChange, colorChange);
        _animator.speed = Random.Range(0.8f, 1.2f);
        walkSpeed *= Random.Range(0.8f, 1.2f);
        runSpeed *= Random.Range(0.8f, 1.2f);
        speed = walkSpeed;

        // With canChillAtStart, one cow in three walks to moveToPosition at once and the rest
        // start idle. Without it, the cow always walks there.
        if (canChillAtStart)
        {
            if (Random.Range(0, 3) == 1)
            {
                MoveTo(moveToPosition);
            }
            else StopMove();
        }
        else MoveTo(moveToPosition);
    }

    public void TotalDestroy()
    {
        if (isAlive)
        {
            isAlive = false;
            // CowDied takes the cow out of the yard's list and count, so the yard stops calling
            // CustomFixedUpdate on it.
            cowYard.CowDied(this);
            Destroy(gameObject);
        }
    }

    public override void Eliminate(Vector2 senderPosition = default, bool byTeam1 = false)
    {
        if(isAlive)
        {
            isAlive = false;
            StopMove();
            _animator.speed = 1;
            _animator.SetTrigger(a_dead);
            _spriteRenderer.flipX = Random.Range(0, 2) == 1;
            cowYard.CowDied(this);
            // Removing the collider and body stops further triggers and physics movement for the
            // corpse.
            Destroy(GetComponent<CircleCollider2D>());
            Destroy(_rigidbody2D);

            if (Random.Range(0, 3) == 2)
            {
                TryPlayDeadSound();
            }
            StartCoroutine(DeadFade());
        }
    }

    private IEnumerator DeadFade()
    {
        // The body lies still for 3 s, then tints from white to the dead color over about 2 s,
        // since t grows by deltaTime / 2.
        yield return new WaitForSeconds(3);
        float t = 0;
        
        while (t <= 1)
        {
            t += Time.deltaTime / 2;
            _spriteRenderer.color = Color.Lerp(normalColor, deadColor, t);
            yield return null;
        }

        // Only the Animator and this script are removed; the GameObject and its sprite stay in the
        // scene.
        Destroy(_animator);
        Destroy(this);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        collidedTransformParent = col.transform.parent;
        // Only a scared cow hurts anyone, and only when it enters a collider tagged "ActiveZone"
        // whose parent carries a Killable.
        if (isScared && col.gameObject.CompareTag("ActiveZone") && collidedTransformParent != null && collidedTransformParent.GetComponent<Killable>() != null)
        {
            Killable targetHuman = collidedTransformParent.GetComponent<Killable>();
            // Targets with IgnoreBayonet set are left unharmed.
            if (targetHuman.IgnoreBayonet)
            {
                return;
            }
            
            targetHuman.DiedByExplosion(transform.position, 0.75f, Killable.DiedBy.Cow, false);
            targetHuman.ExplodedByGrenade(LevelSettings.instance.IsMainPlayer);
        }
    }

    private void StopMove()
    {
        isMoving = false;
        targetToMove = _rigidbody2D.position;
        // Setting targetToMove to the current position makes CustomFixedUpdate take its idle
        // branch. The idle lasts 7 to 40 s and picks wait animation 0, 1 or 2.
        timeToChill = Random.Range(7f, 40f);
        chillTime = 0;
        SetSortingOrder();
        _animator.SetBool(a_walk, false);
        _animator.SetInteger(a_waitType, Random.Range(0, 3));
    }

    private void SetSortingOrder()
    {
        _spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(_rigidbody2D.position.y);
    }

    private void TryPlayMooSound()
    {
        Vector2 position = _rigidbody2D.position;
        if (CachedMath.InCameraView(position.x))
        {
            // The sound call gets the horizontal offset from the camera, which is negative to its
            // left.
            float cameraDistance = position.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayCowMooSound(cameraDistance);
        }
    }

    private void TryPlayDeadSound()
    {
        Vector2 position = _rigidbody2D.position;
        if (CachedMath.InCameraView(position.x))
        {
            float cameraDistance = position.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayCowDeadSound(cameraDistance);
        }
    }
}
