/*
 * Brings a team's back-line cannons onto the field. ShowCanons runs once: it moves each cannon 17
 * units back from its placed position and starts a coroutine that rolls them forward every frame.
 * When every cannon has arrived, team 2's AI may be given artillery and CanonsReached fires.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ShowCanonsOnLevel : MonoBehaviour
{
    public UnityEvent CanonsReached = new UnityEvent();

    [SerializeField] private Team teamCanon;
    [SerializeField] private bool team2ActivateAI = true;

    private CanonMover[] moveCanons;
    private bool showStarted;

    public void ShowCanons()
    {
        if (!showStarted)
        {
            showStarted = true;

            Canon[] canons;
            int direction;

            if (teamCanon == Team.Team1)
            {
                canons = CreateBackCanons.instance.Team1Canons;
                direction = 1;
            }
            else
            {
                canons = CreateBackCanons.instance.Team2Canons;
                // Team 2 cannons start to the right of their targets, and team 1 cannons start to
                // the left.
                direction = -1;
            }

            moveCanons = new CanonMover[canons.Length];

            CreateBackCanons.instance.SetCanonHillActive(teamCanon, true);

            for (int i = 0; i < canons.Length; i++)
            {
                var canon = canons[i];

                Vector3 targetPosition = canon.transform.position;
                Vector3 startPosition = new Vector3(targetPosition.x - (17 * direction), targetPosition.y, 0);

                // At 2 to 2.2 units per second, the 17 unit trip takes about 7.7 to 8.5 seconds.
                var canonMover = new CanonMover(canon, Random.Range(2f, 2.2f), startPosition, targetPosition);
                moveCanons[i] = canonMover;

                canonMover.Canon.SetMovingAnimation(true);
            }

            StartCoroutine(MoveCanons());
        }
    }

    private IEnumerator MoveCanons()
    {
        bool allCanonsMoved = false;

        while (!allCanonsMoved)
        {
            // All movers advance by the same frame delta before the frame yields.
            float time = Time.deltaTime;

            for (int i = 0; i < moveCanons.Length; i++)
            {
                moveCanons[i].Move(time);
            }

            yield return null;

            // Completion is checked again after the yield, and the loop ends only when every mover
            // reports ReachedTarget.
            allCanonsMoved = true;

            for (int i = 0; i < moveCanons.Length; i++)
            {
                if (!moveCanons[i].ReachedTarget)
                {
                    allCanonsMoved = false;
                    break;
                }
                moveCanons[i].Canon.SetMovingAnimation(false);
            }
        }

        if (teamCanon == Team.Team2 &&
            AI.AiManager.team2 != null)
        {
            AI.AiManager.team2.ArtilleryAviable = team2ActivateAI;
        }

        CanonsReached?.Invoke();
    }

    /// <summary>
    /// Moves one cannon's transform at constant speed toward a fixed end point; the constructor
    /// places the cannon at the start point at once.
    /// </summary>
    private class CanonMover
    {
        private Transform transform;
        private Canon canon;

        private Vector3 targetToMove;
        private float speed;

        private bool reachedTarget;

        public bool ReachedTarget => reachedTarget;
        public Canon Canon => canon;

        public void Move(float deltaTime)
        {
            var newPosition = Vector3.MoveTowards(transform.position, targetToMove, speed * deltaTime);
            transform.position = newPosition;

            // MoveTowards returns the target exactly once it is within one step of it, so this
            // exact comparison becomes true on arrival.
            reachedTarget = newPosition == targetToMove;
        }

        public CanonMover(Canon canon, float canonSpeed, Vector3 startPosition, Vector3 endPosition)
        {
            transform = canon.transform;
            this.canon = canon;

            speed = canonSpeed;

            transform.position = startPosition;
            targetToMove = endPosition;
        }
    }
}
