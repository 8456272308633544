/*
 * Keeps a fixed pool of dirt particle objects and a single dirt cloud object, all created under
 * this transform in Start, and replays them at the requested positions by firing an animator
 * trigger. ShowParticle hands out pool entries in round-robin order, so once every entry has been
 * used the oldest one is moved and restarted. Both show methods rely on the arrays that Start
 * fills, so they must not run before it.
 */
using Mirror;
using System;
using UnityEngine;

public class DirtParticlesManager : MonoBehaviour
{
    public static DirtParticlesManager instance;

    [Space]
    [SerializeField] private GameObject dirtParticlePrefab;
    [SerializeField] private GameObject dirtCloudParticlePrefab;

    [SerializeField] private Sprite[] dirtSprites;

    /// <summary>
    /// Index of the next pool slot to reuse; it wraps to 0 after the last slot.
    /// </summary>
    private int currentParticle;

    private Transform[] dirtParticles;
    private Animator[] dirtAnimators;
    private SpriteRenderer[] dirtSpriteRenderers;

    [SerializeField] private int particlesCount = 20;

    private Transform dirtCloudTransform;
    private Animator dirtCloudAnimator;
    private SpriteRenderer[] dirtCloudSprites;

    /// <summary>
    /// Hash of the show trigger, computed once in Awake so that SetTrigger does not have to look up
    /// the string on each call.
    /// </summary>
    private int idShow;

    private Quaternion nonFliped;
    private Quaternion fliped;

    private void Awake()
    {
        instance = this;
        idShow = Animator.StringToHash("show");

    }

    // Start is called before the first frame update
    void Start()
    {
        dirtParticles = new Transform[particlesCount];
        dirtAnimators = new Animator[particlesCount];
        dirtSpriteRenderers = new SpriteRenderer[particlesCount];

        for (int i = 0; i < particlesCount; i++)
        {
            dirtParticles[i] = Instantiate(dirtParticlePrefab, transform).GetComponent<Transform>();
            dirtParticles[i].gameObject.SetActive(false);
            dirtAnimators[i] = dirtParticles[i].GetComponent<Animator>();
            // The SpriteRenderer is on the prefab's first child, not on the root, so the prefab
            // must keep that child.
            dirtSpriteRenderers[i] = dirtParticles[i].GetChild(0).GetComponent<SpriteRenderer>();
        }


        dirtCloudTransform = Instantiate(dirtCloudParticlePrefab, transform).GetComponent<Transform>();
        dirtCloudTransform.gameObject.SetActive(false);
        dirtCloudAnimator = dirtCloudTransform.GetComponent<Animator>();
        dirtCloudSprites = new SpriteRenderer[dirtCloudTransform.childCount];
        for (int i = 0; i < dirtCloudSprites.Length; i++)
        {
            dirtCloudSprites[i] = dirtCloudTransform.GetChild(i).GetComponent<SpriteRenderer>();
        }

        nonFliped = Quaternion.Euler(0, 0, 0);
        // Flipping turns the object 180 degrees around Y instead of setting SpriteRenderer.flipX.
        fliped = Quaternion.Euler(0, 180, 0);
    }

    public void ShowParticle(Vector3 position, bool flipX, int sortingOrder, float duration = 1f)
    {
        // Animator speed is the inverse of duration: 0.5 gives speed 2 and 2 gives speed 0.5. Zero
        // or a negative duration keeps normal speed and avoids a division by zero.
        if (duration <= 0)
        {
            dirtAnimators[currentParticle].speed = 1;
        }
        else
        {
            dirtAnimators[currentParticle].speed = 1 / duration;
        }
        dirtParticles[currentParticle].position = position;
        if (flipX)
            dirtParticles[currentParticle].localRotation = fliped;
        else
            dirtParticles[currentParticle].localRotation = nonFliped;

        dirtSpriteRenderers[currentParticle].sortingOrder = sortingOrder;
        dirtSpriteRenderers[currentParticle].sprite = dirtSprites[UnityEngine.Random.Range(0, dirtSprites.Length)];
        dirtParticles[currentParticle].gameObject.SetActive(true);
        dirtAnimators[currentParticle].SetTrigger(idShow);

        // Advances the ring. With particlesCount 20, the 21st call reuses slot 0 even if its
        // animation is still playing.
        currentParticle++;
        if (currentParticle >= dirtAnimators.Length)
            currentParticle = 0;
    }



    /// <summary>
    /// There is only one cloud object, so a new call moves the cloud and restarts it.
    /// </summary>
    public void ShowDirtCloudParticle(Vector3 position, int sortingOrder)
    {
        dirtCloudTransform.position = position;
        dirtCloudTransform.gameObject.SetActive(true);

        sortingOrder++;//Прибавляем 1 что бы всегда быть наверху частиц столба
        dirtCloudAnimator.SetTrigger(idShow);

        // Children get consecutive orders starting one above the value passed in: 10 gives 11, 12
        // and 13 for three children.
        for (int i = 0; i < dirtCloudSprites.Length; i++)
        {
            dirtCloudSprites[i].sortingOrder = sortingOrder + i;
        }
    }
}
