/*
 * A scene-wide effect runner reached through the static instance set in Awake. It keeps a pool of
 * 20 tree-fall objects reused in turn, a list of sprites whose grey tone is being interpolated,
 * and a FlyingSoldiersUpdater. Update advances all three each frame. Start builds the pool from
 * EnviormentManager's prefab and animators, so that manager must be ready first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Effects : MonoBehaviour
{
    public static Effects instance;

    [System.Serializable]
    private class TreeFall
    {
        public GameObject gameObject;
        public Transform transform;
        private Animator animator;

        private static int _fallStateHash;
        private static int _changeHash;

        /// <summary>
        /// Seconds left to show: -1 marks an idle slot, and ShowTreeFall sets it to 5.
        /// </summary>
        private float playTime;

        private SpriteRenderer[] sprites;

        public bool IsPlaying
        {
            get
            {
                return playTime >= 0;
            }
        }

        public TreeFall(GameObject gameObject)
        {
            transform = gameObject.transform;
            this.gameObject = gameObject;

            animator = transform.GetComponent<Animator>();
            playTime = -1;

            sprites = new SpriteRenderer[6];
            for (int i = 0; i < 6; i++)
            {
                sprites[i] = transform.GetChild(i).GetComponent<SpriteRenderer>();
            }

            _fallStateHash = Animator.StringToHash("fallState");
            _changeHash = Animator.StringToHash("change");

            gameObject.SetActive(false);
        }

        public void ShowTreeFall(Vector3 position, RuntimeAnimatorController animatorController, int treeState, int sortingOrder, Color spriteColor)
        {
            transform.position = position;
            gameObject.SetActive(true);
            animator.runtimeAnimatorController = animatorController;
            animator.SetInteger(_fallStateHash, treeState);
            animator.SetTrigger(_changeHash);

            for (int i = 0; i < 6; i++)
            {
                var sprite = sprites[i];
                // Consecutive orders above the base keep the six parts stacked in child order.
                sprite.sortingOrder = sortingOrder + i;
                sprite.color = spriteColor;
            }

            playTime = 5;
        }

        public bool AnimationEnded(float deltaTime)
        {
            playTime -= deltaTime;
            if (playTime <= 0)
            {
                gameObject.SetActive(false);
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Tree falls currently showing; listSize tracks how many there are.
    /// </summary>
    private List<TreeFall> activatedFallEffects = new List<TreeFall>();

    private TreeFall[] treeFalls;

    private int listSize;
    private int currentFallEffect;

    private RuntimeAnimatorController[] treeFallAnimators;

    private Vector3[] treeOffsets = new Vector3[5]
    {
        new Vector3(0, 3.75f, 0),
        new Vector3(0, 4.9f, 0),
        new Vector3(0, 3.38f, 0),
        new Vector3(0, 3.6f, 0),
        new Vector3(0,19.75f,0)
    };

    public FlyingSoldiersUpdater FlyingSoldiers {
        get; private set;
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        CreateTreeFalls(20);

        FlyingSoldiers = new FlyingSoldiersUpdater(transform, 64);
        enabled = true;
    }

    private void OnDestroy()
    {
        FlyingSoldiers.Clear();
    }

    private void Update()
    {
        var deltaTime = Time.deltaTime;

        // Tree Falls
        for (int i = listSize - 1; i >= 0; i--)
        {
            if (activatedFallEffects[i].AnimationEnded(deltaTime))
            {
                activatedFallEffects.RemoveAt(i);
                listSize--;
            }
        }

        // Targets To Burn
        for (int i = targetsToBurn.Count - 1; i >= 0;i--)
        {
            var targetToBurn = targetsToBurn[i];
            targetToBurn.Update(deltaTime);
            if (targetToBurn.t >= 1)
            {
                // By this point Update has clamped t to 1 and applied the end value.
                targetsToBurn.RemoveAt(i);
            }
            else
            {
                // TargetToBurn is a struct and the list indexer returns a copy, so the updated t
                // must be written back or the fade would never advance.
                targetsToBurn[i] = targetToBurn;
            }
        }

        FlyingSoldiers.Update(deltaTime);
    }

    public void ShowTreeFall(Vector3 position, Tree.TreeType treeType, int treeState, Color spriteColor)
    {
        // Only the slot under the cursor is checked. If it is still playing, the request is
        // dropped instead of using another free slot.
        if (!treeFalls[currentFallEffect].IsPlaying)
        {
            // treeOffsets and treeFallAnimators are indexed by the tree type's integer value. The
            // sorting order comes from the position before the offset is added.
            treeFalls[currentFallEffect].ShowTreeFall(position + treeOffsets[(int)treeType], treeFallAnimators[(int)treeType], treeState, CachedMath.GetSortingOrderByPosition(position.y), spriteColor);
            activatedFallEffects.Add(treeFalls[currentFallEffect]);
            listSize++;
            currentFallEffect++;
            if (currentFallEffect >= treeFalls.Length)
            {
                currentFallEffect = 0;
            }
        }
    }

    /// <summary>
    /// Tracks one sprite whose grey value moves from startRGB to endRGG over timeToBurn seconds.
    /// </summary>
    private struct TargetToBurn
    {
        public SpriteRenderer target;
        public float startRGB;
        public float endRGG;
        public float timeToBurn;
        public float t;

        public TargetToBurn(SpriteRenderer target, float startRGB, float endRGG, float timeToBurn)
        {
            this.target = target;
            this.startRGB = startRGB;
            this.endRGG = endRGG;
            this.timeToBurn = timeToBurn;
            t = 0;
        }

        public void Update(float deltaTime)
        {
            // Example: with timeToBurn 2 and 0.5 s frames, t rises by 0.25 per frame, so going
            // from startRGB 1 to endRGG 0.3 the first step gives 0.825.
            t += deltaTime / timeToBurn;
            if (t >= 1)
            {
                t = 1;
            }

            var rgb = CachedColors.RepeatedColor(Mathf.Lerp(startRGB, endRGG, t), 1);
            target.color = rgb;
        }
    }
    private List<TargetToBurn> targetsToBurn = new List<TargetToBurn>(64);

    public void AddTargetToBurn(SpriteRenderer target, float startRGB, float endRGB, float timeToBurn)
    {
        targetsToBurn.Add(new TargetToBurn(target, startRGB, endRGB, timeToBurn));
    }

    private void CreateTreeFalls(int count)
    {
        treeFalls = new TreeFall[count];
        GameObject fall = EnviormentManager.instance.GetTreeFallPrefab();
        treeFallAnimators = EnviormentManager.instance.GetTreeFallAnimators();

        Transform treeCenter = transform;
        for (int i = 0; i < treeFalls.Length; i++)
        {
            treeFalls[i] = new TreeFall(Instantiate(fall, treeCenter));
        }
    }
}
