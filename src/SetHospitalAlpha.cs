/*
 * When a 2D collider enters this trigger, it applies whichever changes its flags enable: fading
 * the parent Hospital's alpha, resizing the menu camera, replacing the general's movement limits
 * and replacing the camera's bounds. The flags are independent, so one trigger can apply any
 * combination of them.
 */
using MainMenu;
using UnityEngine;

public class SetHospitalAlpha : MonoBehaviour
{
    [Header("Новое значение альфы госпиталя")]
    [SerializeField] private bool setNewHospitalAlpha = true;
    [SerializeField] private float newHospitalAlpha;
    [SerializeField] private float newCameraSize = 1.5f;

    [Header("Ограничения для движения камеры")]
    [SerializeField] private bool setNewCameraPos;
    [SerializeField] private Vector2 newMinCameraBounds;
    [SerializeField] private Vector2 newMaxCameraBounds;
    [Header("Размер камеры")]
    [SerializeField] private bool setNewCameraSize;
    [Header("Ограничения для движения игрока")]
    [SerializeField] private bool setNewPlayerMaxMinPositions;
    [SerializeField] private Vector2 newMaxPlayerPos, newMinPlayerPos;

    private Hospital hospital;
    /// <summary>
    /// Static, so all instances share the value the last Start assigned. The as-cast gives null
    /// when MoveCamera.instance is not a CameraMoveMenu, so the camera flags need that type.
    /// </summary>
    private static CameraMoveMenu cameraMove;
    private void Start()
    {
        // The parent object must carry a Hospital component whenever setNewHospitalAlpha is on.
        hospital = transform.parent.GetComponent<Hospital>();
        cameraMove = MoveCamera.instance as CameraMoveMenu;
    }
    /// <summary>
    /// Takes no collider parameter, so any body entering the trigger applies the changes, every
    /// time it enters.
    /// </summary>
    private void OnTriggerEnter2D()
    {
        if (setNewHospitalAlpha)
        {
            hospital.SetHospitalsAlpha(newHospitalAlpha);
        }
        if (setNewCameraSize)
        {
            cameraMove.SetNewOrthographicSize(newCameraSize);
        }
        if (setNewPlayerMaxMinPositions)
        {
            General.instance.MinPosition = newMinPlayerPos;
            General.instance.MaxPosition = newMaxPlayerPos;
        }
        if (setNewCameraPos)
        {
            cameraMove.SetNewCameraProperites(newMinCameraBounds, newMaxCameraBounds);
        }
    }


}
