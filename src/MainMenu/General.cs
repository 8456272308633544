/*
 * Moves the menu character toward a target point each frame and switches run and idle animations
 * on the body and on up to two hand-held item animators when motion starts or stops. Setting
 * TargetToMove clamps the point to minPos/maxPos, can reject targets that point against an allowed
 * direction, and turns every sprite to face the target. While moving, dust puffs spawn every 0.16
 * seconds and the sorting order is recomputed from height. Once stopped, CheckPosition compares
 * the position with each tent enter point; if that tent allows entry, it slows the walk and
 * retargets to the point the tent returns. Components cached in Awake are used by every later
 * method.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MainMenu
{
    public class General : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the most recently awakened General, so a second one in the scene
        /// replaces the first.
        /// </summary>
        public static General instance;
        [SerializeField] protected float speed;
        [Space]
        [SerializeField] List<Vector3> enterPoints = new List<Vector3>();
        [SerializeField] List<Tent> tents = new List<Tent>();

        /// <summary>
        /// Speed captured in Start, so TeleportTo can restore it after CheckPosition drops speed to
        /// 0.5 for a tent entry.
        /// </summary>
        protected float startSpeed;
        protected Vector2 targetToMove;
        protected bool isMoving;

        /// <summary>
        /// Hides Component.transform with a reference cached in Awake.
        /// </summary>
        protected Transform transform;
        Rigidbody2D rigidbody;
        protected Animator unityAnimator;
        protected GeneralSkin skin;
        SpriteRenderer sprite;
        CameraMoveMenu camera;
        /// <summary>
        /// Grounds currently under the character, added and removed by callers. PlayFootStep picks
        /// from these, or uses defaultLevelGroundType when the list is empty.
        /// </summary>
        List<Ground> currentStandingGround = new List<Ground>();

        [Space]
        [SerializeField] GroundGeneralType defaultLevelGroundType;

        [Space]
        [SerializeField] GameObject itemIn1Hand;
        /// <summary>
        /// True only while the near-hand object has an animator controller; it gates sorting and
        /// animator calls for that item.
        /// </summary>
        bool hasItemIn1Hand;
        Animator item1HandAnimator;
        SpriteRenderer item1HandSprite;

        [SerializeField] GameObject itemIn2Hand;
        bool hasItemIn2Hand;
        Animator item2HandAnimator;
        SpriteRenderer item2HandSprite;

        DirtParticlesManager dirts;
        /// <summary>
        /// dustTimer counts toward the next 0.16 s dust puff. runtime totals the current walk, so a
        /// stop after more than 2.5 s shows a dust cloud.
        /// </summary>
        float dustTimer, runtime;
        public bool showDirt = true;

        [Space]
        [SerializeField] bool hasAviableMovingDirection;
        [SerializeField] Vector2 aviableMovingDirection;

        [Space]
        [SerializeField] Vector2 minPos = new Vector2(-1000, -4f);
        [SerializeField] Vector2 maxPos = new Vector2 (1000, -1.54f);

        public float Speed { get { return speed; } set { speed = value; } }

        public Vector2 AviableMovingDirection { get { return aviableMovingDirection; } set { aviableMovingDirection = value; } }
        public event Action MovingStarted;
        public event Action MovingEnded;

        public bool IsMoving { get { return isMoving; } }

        public Vector2 Position { get { return rigidbody.position; } }

        public SpriteRenderer SpriteReneder { get { return sprite; } }

        public enum Hand { NearHand, FarHand};//what hand, because we can have up to 2 items

        void Awake()
        {
            instance = this;
            transform = GetComponent<Transform>();
            unityAnimator = GetComponent<Animator>();
            skin = GetComponent<GeneralSkin>();
            sprite = GetComponent<SpriteRenderer>();
            rigidbody = GetComponent<Rigidbody2D>();
            
            if (skin != null)
                skin.Initialize();

            // Item setup runs only when both hand objects are assigned. A hand without a
            // controller is hidden and stays marked empty.
            if (itemIn1Hand != null && itemIn2Hand != null)
            {
                itemIn1Hand.transform.localPosition = Vector3.zero;
                itemIn2Hand.transform.localPosition = Vector3.zero;
                item1HandAnimator = itemIn1Hand.GetComponent<Animator>();
                item2HandAnimator = itemIn2Hand.GetComponent<Animator>();
                item1HandSprite = itemIn1Hand.GetComponent<SpriteRenderer>();
                item2HandSprite = itemIn2Hand.GetComponent<SpriteRenderer>();

                if (item1HandAnimator.runtimeAnimatorController != null)
                {
                    hasItemIn1Hand = true;
                    item1HandSprite.flipX = sprite.flipX;
                }
                else
                {
                    itemIn1Hand.SetActive(false);
                }

                if (item2HandAnimator.runtimeAnimatorController != null)
                {
                    hasItemIn2Hand = true;
                    item2HandSprite.flipX = sprite.flipX;
                }
                else
                {
                    itemIn2Hand.SetActive(false);
                }

                if (skin != null)
                    skin.SetFlipX(sprite.flipX);
            }
            
        }

        void Start()
        {
            // Starting the target at the current position means the first Update finds no distance
            // and does not walk.
            targetToMove = transform.position;
            // The as-cast leaves camera null when MoveCamera.instance is not a CameraMoveMenu.
            camera = MoveCamera.instance as CameraMoveMenu;
            startSpeed = speed;
            dirts = DirtParticlesManager.instance;
            
            if (unityAnimator != null)
                unityAnimator.speed = 1;
            
            if (skin != null)
                skin.AnimatorSpeed = 1;
            
            // Sorting is set once here and then refreshed only while moving, or on a teleport, a
            // tent exit or an item change.
            LayerOrder();
        }

        /// <summary>
        /// Called at the start of each Update, before the step length is computed, so a subclass
        /// can change speed for that frame.
        /// </summary>
        protected virtual void UpdateSpeed() { }

        void Update()
        {
            float deltaTime = Time.deltaTime;
            UpdateSpeed();
            
            Vector2 currentPos = transform.position;
            // MoveTowards never overshoots. With speed 3 and deltaTime 0.02 the step is at most
            // 0.06 units, and it lands exactly on the target once closer than that, which the
            // equality test below relies on.
            currentPos = Vector2.MoveTowards(currentPos, targetToMove, speed * deltaTime);
            transform.position = currentPos;

            if (currentPos != targetToMove)
            {
                // The isMoving flag turns continuous motion into single start and stop
                // transitions, so animations and events fire once per walk.
                if (!isMoving)
                {
                    isMoving = true;

                    if (unityAnimator != null)
                    {
                        // The Animator path takes precedence; the skin animation plays only when
                        // the object has no Animator.
                        AnimatorsSetBool("Run", true);
                        AnimatorsSetState("Run");
                    }
                    else if (skin != null)
                    {
                        skin.PlayAnimation(GeneralAnimation.Run);
                    }      

                    if (MovingStarted != null)
                        MovingStarted();
                }

                if (showDirt)
                {
                    //dirts in steps
                    dustTimer += deltaTime;
                    runtime += deltaTime;
                    
                    // Puffs are placed 5 sorting steps below the character so they draw behind it.
                    if (dustTimer >= 0.16f)
                    {
                        dustTimer = 0;

                        dirts.ShowParticle(transform.position, sprite.flipX, sprite.sortingOrder - 5, 0.3f);
                    }
                }

                LayerOrder();//very resouce-heavy
            }
            else 
            {
                if (isMoving)
                {
                    isMoving = false;

                    if (unityAnimator != null)
                    {
                        AnimatorsSetBool("Run", false);
                        AnimatorsSetState("Idle");
                    }  
                    else if (skin != null)
                    {
                        skin.PlayAnimation(GeneralAnimation.Idle);
                    }

                    dustTimer = 0;

                    if (MovingEnded != null)
                        MovingEnded();

                    // The cloud shows only after walks longer than 2.5 s, and runtime resets on
                    // every stop either way.
                    if (showDirt && runtime > 2.5f)
                    {
                        dirts.ShowDirtCloudParticle(transform.position, sprite.sortingOrder);
                    }

                    runtime = 0;
                }

                CheckPosition();//sometimes very resouce-heavy
            }
        }

        public Vector2 TargetToMove
        {
            get { return targetToMove; }

            set
            {
                if (hasAviableMovingDirection)
                {
                    // Example: with allowed direction (1,0), position (0,0) and request (-2,1),
                    // the normalized dot is about -0.89, so the old target is kept but still
                    // reclamped below. A request equal to Position normalizes to zero, gives a dot
                    // of 0 and is accepted.
                    if (Vector2.Dot(aviableMovingDirection.normalized, (value - Position).normalized) < 0)
                    {
                        value = targetToMove;
                    }
                }

                // With default bounds, a request at y -6 becomes -4. Because a rejected target is
                // reclamped too, the MinPosition/MaxPosition setters can push the current target
                // inside new bounds.
                value.y = Mathf.Clamp(value.y, minPos.y, maxPos.y);
                value.x = Mathf.Clamp(value.x, minPos.x, maxPos.x);

                targetToMove = value;
                // Facing is compared against the current position, and an equal x leaves it
                // unchanged.
                Flip();
            }
        }

        /// <summary>
        /// Reassigning the current target through the setter reclamps it into the new bounds at
        /// once and refreshes facing.
        /// </summary>
        public Vector2 MinPosition { get { return minPos; } set { minPos = value; TargetToMove = targetToMove; } }
        public Vector2 MaxPosition { get { return maxPos; } set { maxPos = value; TargetToMove = targetToMove; } }

        void Flip()
        {
            bool flipX = sprite.flipX;
            Vector2 currentPos = transform.position;

            if (targetToMove.x < currentPos.x)
            {
                flipX = true;
            }
            else if (targetToMove.x > currentPos.x)
            {
                flipX = false;
            }

            sprite.flipX = flipX;
            item1HandSprite.flipX = flipX;
            item2HandSprite.flipX = flipX;

            if (skin != null)
                skin.SetFlipX(flipX);
        }

        /// <summary>
        /// The same clamp as the TargetToMove setter, but without the direction rule and without
        /// assigning, so callers can see where a target would end up.
        /// </summary>
        public Vector2 ClampPointInTargetToMoveBounds(Vector2 point)
        {
            point.y = Mathf.Clamp(point.y, minPos.y, maxPos.y);
            point.x = Mathf.Clamp(point.x, minPos.x, maxPos.x);

            return point;
        }

        /// <summary>
        /// Adding to both lists keeps them index-aligned. Duplicate points are allowed, and
        /// CheckPosition acts on the first match.
        /// </summary>
        public void AddEnterPoint(Vector3 pos, Tent tent)
        {
            tents.Add(tent);
            enterPoints.Add(pos);
        }

        public void AddStandingGround(Ground ground)
        {
            currentStandingGround.Add(ground);
        }

        /// <summary>
        /// List.Remove drops one occurrence, so a ground added twice stays listed until it is
        /// removed twice.
        /// </summary>
        public void RemoveStandingGroound(Ground ground)
        {
            currentStandingGround.Remove(ground);
        }

        void LayerOrder()
        {
            // Lower positions draw in front: y -2.5 gives order 2500, and y -1.5437 truncates to
            // 1543. The near-hand item sits 2 above the body and the far-hand item 1 above.
            int sortingOrder = (int)(transform.position.y * -1000f);
            sprite.sortingOrder = sortingOrder;

            if (hasItemIn1Hand)
                item1HandSprite.sortingOrder = sortingOrder + 2;
            if (hasItemIn2Hand)
                item2HandSprite.sortingOrder = sortingOrder + 1;

            if (skin != null)
                skin.SetSortingOrder(sortingOrder); 
        }

        void CheckPosition()
        {
            for (int i = 0; i < enterPoints.Count; i++)
            {
                // Vector3 == compares within a tiny tolerance, so this matches only once
                // MoveTowards has landed on the point. A refusing tent ends the loop without
                // checking later points. On entry the walk slows to 0.5 toward the point EnterTent
                // returns, and matching stops once the character leaves the enter point.
                if (transform.position == enterPoints[i])
                {
                    if (!tents[i].CanEnterTent())
                        break;

                    Speed = 0.5f;
                    TargetToMove = tents[i].EnterTent();
                    return;
                }
            }
        }

        /// <summary>
        /// Setting the target to the same point means Update does not walk afterward. isMoving is
        /// left alone, so if a walk was in progress, the next Update ends it and fires MovingEnded.
        /// </summary>
        public void TeleportTo(Vector2 pos, bool flipX)
        {
            transform.position = pos;
            sprite.flipX = flipX;
            item1HandSprite.flipX = flipX;
            item2HandSprite.flipX = flipX;

            if (skin != null)
                skin.SetFlipX(flipX);

            targetToMove = pos;

            // Speed is restored only for destinations above y -5; a lower teleport keeps the
            // current speed.
            if (pos.y > -5)
            {
                Speed = startSpeed;
            }

            LayerOrder();
        }

        /// <summary>
        /// Unlike TeleportTo, this goes through the TargetToMove setter, so the target is clamped
        /// while the position is not. A newPos outside the bounds therefore makes the character
        /// walk to the clamped point. The facing the setter computes is then overwritten by flipX.
        /// </summary>
        public void OnTentExit(Vector3 newPos, bool flipX = false, float speed = 3f)
        {
            Speed = speed;
            transform.position = newPos;
            TargetToMove = newPos;
            sprite.flipX = flipX;
            item1HandSprite.flipX = flipX;
            item2HandSprite.flipX = flipX;

            if (skin != null)
                skin.SetFlipX(flipX);

            camera.TeleportToTarget(2.5f);
            LayerOrder();
        }

        public void FlipAround()
        {
            // Inverts the current facing for the body, both item sprites and the skin together.
            bool flip = !sprite.flipX;
            sprite.flipX = flip;
            item1HandSprite.flipX = flip;
            item2HandSprite.flipX = flip;

            if (skin != null)
                skin.SetFlipX(flip);
        }

        public void SetFlipX(bool flipX)
        {
            sprite.flipX = flipX;
            item1HandSprite.flipX = flipX;
            item2HandSprite.flipX = flipX;

            if (skin != null)
                skin.SetFlipX(flipX);
        }

        public void PlayFootStep()
        {
            if (currentStandingGround.Count > 0)
            {
                // A uniform random pick, so each overlapping ground sounds with equal chance.
                int index = UnityEngine.Random.Range(0, currentStandingGround.Count);
                AudioManager.instance.PlayFootstep(currentStandingGround[index].groundType);
            }
            else
            {
                AudioManager.instance.PlayFootstep(defaultLevelGroundType);
            }
        }

        /// <summary>
        /// Applies the parameter to the body animator and to each hand animator holding an item,
        /// keeping them in sync.
        /// </summary>
        void AnimatorsSetBool(string name, bool value)
        {
            if (unityAnimator != null)
                unityAnimator.SetBool(name, value);

            if (hasItemIn1Hand)
                item1HandAnimator.SetBool(name, value);
            if (hasItemIn2Hand)
                item2HandAnimator.SetBool(name, value);
        }

        /// <summary>
        /// Play on layer 0 at normalized time 0 restarts the state from its start on all animators,
        /// so body and items stay on the same frame.
        /// </summary>
        void AnimatorsSetState(string state)
        {
            if (unityAnimator != null)
                unityAnimator.Play(state, 0, 0);
            if (hasItemIn1Hand)
                item1HandAnimator.Play(state, 0, 0);
            if (hasItemIn2Hand)
                item2HandAnimator.Play(state, 0, 0);
        }

        /// <summary>
        /// An emptied hand returns null, because RemoveItemFromHand clears its controller.
        /// </summary>
        public RuntimeAnimatorController GetItemFromHand(Hand hand)//item for the animation
        {
            if (hand == Hand.NearHand)
                return item1HandAnimator.runtimeAnimatorController;
            else
                return item2HandAnimator.runtimeAnimatorController;
        }

        /// <summary>
        /// After the swap, every animator restarts in Run or Idle to match isMoving, so the new
        /// item starts in step with the body.
        /// </summary>
        public void AddItemToHand(Hand hand, RuntimeAnimatorController controller)//item for the animation
        {
            if (hand == Hand.NearHand)
            {
                hasItemIn1Hand = true;
                item1HandAnimator.runtimeAnimatorController = controller;
                itemIn1Hand.SetActive(true);
                item1HandSprite.flipX = sprite.flipX;
            }
            else
            {
                hasItemIn2Hand = true;
                item2HandAnimator.runtimeAnimatorController = controller;
                itemIn2Hand.SetActive(true);
                item2HandSprite.flipX = sprite.flipX;
            }

            if (skin != null)
                skin.SetFlipX(sprite.flipX);

            LayerOrder();

            if (isMoving)
            {
                AnimatorsSetBool("Run", true);
                AnimatorsSetState("Run");
            }
            else
            {
                AnimatorsSetBool("Run", false);
                AnimatorsSetState("Idle");
            }                
        }

        /// <summary>
        /// Only hides and clears the chosen hand; sorting and the other animators are left as they
        /// are.
        /// </summary>
        public void RemoveItemFromHand(Hand hand)
        {
            if (hand == Hand.NearHand)
            {
                itemIn1Hand.SetActive(false);
                hasItemIn1Hand = false;
                item1HandAnimator.runtimeAnimatorController = null;
            }
            else
            {
                itemIn2Hand.SetActive(false);
                hasItemIn2Hand = false;
                item2HandAnimator.runtimeAnimatorController = null;
            }
        }

        public void StopMoving()
        {
            // Position is read from the Rigidbody2D. The setter still clamps this target, and its
            // zero-length direction gives a dot of 0, which the direction rule accepts.
            TargetToMove = Position;
        }

        private void OnDestroy()
        {
            // Clears subscribers so they are neither invoked nor kept referenced after
            // destruction.
            MovingStarted = null;
            MovingEnded = null;
        }
    }
}
