/*
 * Moves an invisible box trigger along the x axis ahead of a squad and reports enemies that enter
 * or leave it to the owning SquadScript. Initialize must run first, because FixedUpdate and the
 * trigger handlers use the rigidbody and head script it sets. A caller must drive UpdateUpdaters
 * so that once per second the move target and the box width follow the squad's target and spread.
 */
using UnityEngine;

public class SquadRangeOfShootScript : MonoBehaviour
{
    private Rigidbody2D rb;

    private SquadScript HeadSquadScript;

    private string headSquadTag;

    [SerializeField]
    private Vector2 AllSquadTargetToMove;

    private float speed;
    private float runSpeed;
    private float rushSpeed;

    private float originalSize;
    private float ySize;
    private float prevSize;
    private float currentSize;
    public float CurrentSize => currentSize;

    private BoxCollider2D searchCollider;

    private RepeatingAction updateTargetAndSize;


    public void Initialize(GeneralSquadInfo generalSquadInfo, SquadScript squadScript)
    {
        rb = GetComponent<Rigidbody2D>();

        HeadSquadScript = squadScript;
        Vector2 range = generalSquadInfo.RunSpeedRange;
        // Each speed is the midpoint of its range, so a range of (2, 4) gives 3.
        speed = runSpeed = (range.x + range.y) / 2f;
        Vector2 range2 = generalSquadInfo.RushSpeedRange;
        rushSpeed = (range2.x + range2.y) / 2f;

        if (HeadSquadScript.inTeam1)
        {
            // Starts 20 units off the left edge for team 1, or 20 units past CameraEndPose for
            // team 2, and sets a layer named for the other team.
            transform.position = new Vector3(-20, transform.position.y, 0);
            gameObject.layer = LayerMask.NameToLayer("FindTeam2");
            headSquadTag = "Team1";
        }
        else
        {
            transform.position = new Vector3(LevelSettings.instance.CameraEndPose + 20, transform.position.y, 0);
            gameObject.layer = LayerMask.NameToLayer("FindTeam1");
            headSquadTag = "Team2";
        }

        searchCollider = GetComponent<BoxCollider2D>();
        Vector2 size = searchCollider.size;
        // The box spans the shooting distance on both sides, so a distance of 10 gives a width of
        // 20.
        size.x = generalSquadInfo.MaxShootRangeDistance * 2f;
        originalSize = size.x;
        currentSize = originalSize;
        ySize = size.y;
        searchCollider.size = size;

        HeadSquadScript.friendSearchRadius = originalSize + 5f;

        HeadSquadScript.SetShootRange(transform, originalSize);

        prevSize = originalSize;

        // Calls UpdateTargetToMove every second; the third argument is a random integer from 0 to
        // 5.
        updateTargetAndSize = new RepeatingAction(1f, UpdateTargetToMove, UnityEngine.Random.Range(0, 6));
    }

    public void UpdateUpdaters(float deltaTime)
    {
        if (updateTargetAndSize != null)
        {
            updateTargetAndSize.Update(deltaTime);
        }
    }

    public void SetRush(bool value)
    {
        if (value)
        {
            speed = rushSpeed;
            return;
        }
        speed = runSpeed;
    }

    private void FixedUpdate()
    {
        // Only x of the target is ever updated, so the box keeps its y. Inside FixedUpdate,
        // Time.deltaTime gives the fixed step.
        rb.MovePosition(Vector2.MoveTowards(rb.position, AllSquadTargetToMove, speed * Time.deltaTime));
    }

    private Transform enteredParent;
    private Transform exitedParent;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The tag and Killable are read from the parent of the entering collider. Any parent not
        // tagged as this squad's team counts as an enemy.
        enteredParent = collision.transform.parent;

        if (!enteredParent.CompareTag(headSquadTag))
        {
            HeadSquadScript.AddNewEnemy(enteredParent.GetComponent<Killable>());

            HeadSquadScript.CheckIfSquadCanShoot();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        exitedParent = collision.transform.parent;

        if (!exitedParent.CompareTag(headSquadTag))
        {
            HeadSquadScript.RemoveEnemy(exitedParent.GetComponent<Killable>());
        }
    }

    private void UpdateTargetToMove()
    {
        AllSquadTargetToMove.x = HeadSquadScript.GetCenterOfSquadTargetToMove().x;

        // Widens the box by the soldiers' spread, so an original width of 20 with a spread of 6
        // gives 26. The collider and the squad's range change only when this value differs from
        // the last one.
        float newLength = originalSize + HeadSquadScript.DistanceBetweenFirstAndLastSoldier;

        //Fixing range collider
        if (newLength != prevSize)
        {
            currentSize = newLength;
            searchCollider.size = new Vector2(newLength, ySize);
            HeadSquadScript.SetNewRange(newLength);
        }
        prevSize = newLength;
    }

    public void Teleport()
    {
        // Moves the box at once to the squad's own target x instead of sliding there in
        // FixedUpdate.
        AllSquadTargetToMove.x = HeadSquadScript.SquadTargetToMove.x;
        rb.position = AllSquadTargetToMove;
    }

}
