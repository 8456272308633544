/*
 * Spawns a fixed number of cloud sprites and scrolls them sideways, wrapping any that leave a
 * horizontal band back to its far side. Clouds are plain CloudMover objects, not components, moved
 * from this Update. A RepeatingAction runs the wrap check every TimeDelay seconds rather than each
 * frame.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class CloudsManager : MonoBehaviour
{
    [SerializeField]
    private CloudsSO cloudsManager;

    private CloudMover[] AllClouds;
    [SerializeField]
    private int CloudsCount;
    public GameObject CloudPrefab;

    public float RandY1;
    public float RandY2;
    public float RandSpeed1;
    public float RandSpeed2;

    public float MinDistanceToFlyX;
    public float MaxDistanceToFlyX;

    [SerializeField]
    private float MinColor = 0f;
    [SerializeField]
    private float MaxColor = 1f;
    [SerializeField]
    private bool setSpecialColor = false;
    [SerializeField]
    private Color specialColor = Color.white;

    [SerializeField]
    private float TimeDelay = 30f;

    private float deltaTime;

    private RepeatingAction checkCloudPositions;

    void Start()
    {
        // Clouds are first scattered over this camera-based range; the band is replaced after
        // InstantiateClouds, so wrapping uses the later limits.
        MaxDistanceToFlyX = CachedMath.CameraSizeBigX;
        MinDistanceToFlyX = -MaxDistanceToFlyX;

        AllClouds = new CloudMover[CloudsCount];
        InstantiateClouds();
        checkCloudPositions = new RepeatingAction(TimeDelay, CheckPositionOfCloud);
        float camWidth = CachedMath.GetCameraHorizontalSize(9);
        // With camWidth 12 the clouds wrap beyond x = 20 or below x = -20.
        MaxDistanceToFlyX = camWidth + 8;
        MinDistanceToFlyX = -MaxDistanceToFlyX;
        // Clouds are still created, but the inactive object stops Update, so they never move.
        if (LevelSettings.instance.explosionHolesType == LevelSettings.ExplosionHolesType.WithBackground)
        {
            gameObject.SetActive(false);
        }
    }
    void Update()
    {
        deltaTime = Time.deltaTime;

        for (int i = 0; i < AllClouds.Length; i++)
        {
            AllClouds[i].Update(deltaTime);
        }

        checkCloudPositions.Update(deltaTime);
    }
    private void InstantiateClouds()
    {
        for (int i = 0; i < AllClouds.Length; i++)
        {
            GameObject newCloud = Instantiate(CloudPrefab, transform);

            Vector2 startPosition = new Vector2(Random.Range(MinDistanceToFlyX, MaxDistanceToFlyX), Random.Range(RandY1, RandY2));
            // The integer range -32500 to -31001 keeps clouds near the bottom of the sorting
            // order, behind most sprites.
            int sortingOrder = Random.Range(-32500, -31000);
            Sprite sprite = cloudsManager.Clouds[Random.Range(0, cloudsManager.Clouds.Length)];
            Color color;
            if (!setSpecialColor)
            {
                float shade = Random.Range(MinColor, MaxColor);
                color = new Color(shade, shade, shade);
            }
            else color = specialColor;
            CloudMover cloudMover = new CloudMover(newCloud.transform, startPosition, GetRandomSpeed(), sprite, color, sortingOrder);

            AllClouds[i] = cloudMover;
        }
    }
    private void CheckPositionOfCloud()
    {
        for (int i = 0; i < AllClouds.Length; i++)
        {
            CloudMover curCloud = AllClouds[i];
            float cloudX = curCloud.PositionX;
            // A cloud past either edge, whichever way its speed points, lands 1 to 4 units inside
            // the opposite edge: with limits of ±20, x = 21 becomes a value between -19 and -16.
            if (cloudX < MinDistanceToFlyX)
                curCloud.TeleportTo(MaxDistanceToFlyX - RandomPlusSpawnDistance());
            else if (cloudX > MaxDistanceToFlyX)
                curCloud.TeleportTo(MinDistanceToFlyX + RandomPlusSpawnDistance());
        }
    }
    /// <summary>
    /// The sign of the speed sets the direction; a range spanning zero yields clouds drifting both
    /// ways.
    /// </summary>
    private float GetRandomSpeed() => Random.Range(RandSpeed1, RandSpeed2);
    private float RandomPlusSpawnDistance() => Random.Range(1f, 4f);
    private class CloudMover
    {
        private readonly Transform transform;
        private readonly float speed;

        /// <summary>
        /// Local copy of the position, so each move writes the Transform without reading it back; y
        /// and z keep their start values.
        /// </summary>
        private Vector3 currentPosition;

        public float PositionX => currentPosition.x;

        public CloudMover(Transform transform, Vector2 startLocalPosition, float speed, Sprite cloudSprite, Color cloudColor, int sortingOrder)
        {
            this.transform = transform;
            this.speed = speed;
            this.transform.localPosition = startLocalPosition;

            currentPosition = startLocalPosition;
            SpriteRenderer renderer = transform.GetComponent<SpriteRenderer>();
            renderer.sprite = cloudSprite;
            renderer.color = cloudColor;
            renderer.sortingOrder = sortingOrder;

        }
        public void Update(float deltaTime)
        {
            currentPosition.x += speed * deltaTime;
            transform.localPosition = currentPosition;
        }
        public void TeleportTo(float positionX)
        {
            currentPosition.x = positionX;
            transform.localPosition = currentPosition;
        }
    }
}
