/*
 * Marks a spot that the player's engineer can build on. GetGeneralAndBuildThis passes this target
 * to the PlayerEngineer taken from the General instance in Start, and only if that engineer can
 * build. Finish then makes the sprite solid white, raises Builded, hides the old object and the
 * click zone, and stops Update. Until then, Update pulses the sprite's alpha between 0.75 and 0.1
 * while the target is in camera view.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

public class BuildTarget : MonoBehaviour, IEngineerTarget
{
    private static readonly Color faded = new Color(1f, 1f, 1f, 0.1f);
    private static readonly Color unFaded = new Color(1f, 1f, 1f, 0.75f);
    private static readonly Color white = Color.white;
    [SerializeField] private ClickTrigger clickTrigger;
    [SerializeField] private GameObject destroyedOld;
    private bool builded;
    private float t;

    private PlayerEngineer playerEngineer;
    private Vector2 position;
    private SpriteRenderer sprite;

    public Vector2 Position => position;
    public ClickTrigger ClickZone => clickTrigger;
    public bool Finished => builded;

    public event Action<BuildTarget> Builded;

    private void Start()
    {
        position = transform.position;
        sprite = GetComponent<SpriteRenderer>();

        playerEngineer = MainMenu.General.instance.GetComponent<PlayerEngineer>();

        sprite.color = unFaded;
    }

    [Button]
    public void Finish()
    {
        builded = true;
        // Disabling the component stops Update, so the pulse no longer overwrites the white color
        // set next.
        this.enabled = false;
        sprite.color = white;
        Builded?.Invoke(this);
        if (destroyedOld != null) destroyedOld.SetActive(false);
        clickTrigger.gameObject.SetActive(false);
    }

    public void GetGeneralAndBuildThis()
    {
        if (!playerEngineer.CanBuild)
        {
            return;
        }
        playerEngineer.BuildObject(this);
        // Click triggering is turned off only after a build was handed over; when CanBuild is
        // false the target stays clickable.
        clickTrigger.SetCanBeTriggeredByClick(false);
    }

    private void Update()
    {
        if (!builded && CachedMath.InCameraViewBig(position.x))
        {
            // PingPong of t over 1 gives a full fade cycle every 2 / 1.5 ≈ 1.33 s. Since t only
            // advances while in view, the pulse pauses off-screen.
            t += Time.deltaTime * 1.5f;
            sprite.color = Color.Lerp(unFaded, faded, Mathf.PingPong(t, 1f));
        }
    }

    private void OnDestroy ()
    {
        Builded = null;
    }
}
