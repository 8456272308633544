/*
 * Makes this object's local position lag against camera motion. Each frame it targets its starting
 * local position offset by the camera's last movement times a multiplier, and eases toward that
 * target with SmoothDamp at a fixed z of 10.
 */
using UnityEngine;

public class MoveTowardsCamera : MonoBehaviour
{
	[SerializeField] private float transitionDifferenceMultiplyer = 2;
	[SerializeField] private float transitionSpeed = 1f;
	private Transform origin;
	private Vector2 originNormalPosition;
	private Vector3 velocity;
	private Transform cameraTransform;
	private Vector2 lastFrameCameraPosition;
	private bool initialized;

	private void Start()
	{
		Initialize();
	}

	private void Update()
	{
		UpdateOriginPosition();
	}

	public void TeleportToCamera()
	{
		Initialize();
		// The offset goes to zero, not to the starting position, and resetting the last camera
		// position keeps the jump from reading as camera movement.
		origin.localPosition = new Vector3 { z = 10 };
		lastFrameCameraPosition = cameraTransform.position;
	}

	private void UpdateOriginPosition()
	{
		Vector2 cameraPosition = cameraTransform.position;
		// The delta points opposite the motion: the camera moving +0.5 in x with multiplier 2
		// targets 1 unit left of the starting position.
		Vector2 cameraDelta = lastFrameCameraPosition - cameraPosition;
		Vector3 targetPosition = originNormalPosition + cameraDelta * transitionDifferenceMultiplyer;
		targetPosition.z = 10;
		// transitionSpeed is SmoothDamp's smooth time, so a larger value follows more slowly.
		origin.localPosition = Vector3.SmoothDamp(origin.localPosition, targetPosition, ref velocity, transitionSpeed);
		lastFrameCameraPosition = cameraPosition;
	}

	private void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		origin = transform;
		cameraTransform = Camera.main.transform;
		originNormalPosition = origin.localPosition;
	}
}
