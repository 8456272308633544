using UnityEngine;

namespace MainMenu
{
    /// <summary>
    /// A tent of the camp. The general reaching its enter point walks in slowly to the inside
    /// point; on arrival the camera moves to the interior and the interior opens. Leaving puts
    /// him back at the exit point.
    /// </summary>
    public class Tent : MonoBehaviour
    {
        [SerializeField] private Transform enterPoint;
        [SerializeField] private Transform insidePoint;

        [Space]
        [SerializeField] private Transform interiorCameraPoint;
        [SerializeField] private float interiorCameraSize = 2.5f;

        [Space]
        [SerializeField] private Transform exitPoint;
        [SerializeField] private bool exitFlipX;

        private TentInterior interior;
        private bool walkingIn;

        private void Start()
        {
            // The general matches his position exactly against this point, so it is registered
            // the way GetEnterPoint gives it (z = 0).
            General.instance.AddEnterPoint(GetEnterPoint(), this);
        }

        public void SetInterior(TentInterior interior)
        {
            this.interior = interior;
        }

        public Vector2 GetEnterPoint()
        {
            return enterPoint.position;
        }

        /// <summary>
        /// A tent without an interior, one already open and one being walked into refuse entry.
        /// </summary>
        public bool CanEnterTent()
        {
            return interior != null && !walkingIn && !interior.IsOpen;
        }

        /// <summary>
        /// Starts the walk in: taps stop moving the general, and the interior opens when he stops.
        /// </summary>
        public Vector2 EnterTent()
        {
            walkingIn = true;
            (MoveCamera.instance as CameraMoveMenu).OnTentEnter();
            General.instance.MovingEnded += OnGeneralInside;

            return insidePoint.position;
        }

        private void OnGeneralInside()
        {
            General.instance.MovingEnded -= OnGeneralInside;
            walkingIn = false;

            (MoveCamera.instance as CameraMoveMenu).SetCameraInTentPosition(interiorCameraPoint.position, interiorCameraSize);
            interior.Open();
        }

        /// <summary>
        /// Called by the interior when the player leaves it.
        /// </summary>
        public void Exit()
        {
            General.instance.OnTentExit(exitPoint.position, exitFlipX);
        }
    }
}
