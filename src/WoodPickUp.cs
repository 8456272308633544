/*
 * Wood pile the engineer can collect. A click calls GetGeneralAndPickUpThis, which turns off its
 * click zone and asks PlayerEngineer.PickUpWood to walk over. When that work ends, Finish disables
 * this component and deactivates the click trigger's GameObject.
 */
using MainMenu;
using UnityEngine;

public  class WoodPickUp : MonoBehaviour, IEngineerTarget
{
    /// <summary>
    /// Taken from this same GameObject in Start, so Finish deactivates the pickup object itself.
    /// </summary>
    private ClickTrigger clickTrigger;
    
    private PlayerEngineer playerEngineer;

    private Vector2 position;
    public Vector2 Position => position;

    public ClickTrigger ClickZone => clickTrigger;

    /// <summary>
    /// Always false, so PlayerEngineer keeps toggling this zone. Deactivating the trigger object in
    /// Finish is what takes the pickup out of play.
    /// </summary>
    public bool Finished => false;


    private void Start()
    {
        position = transform.position;

        clickTrigger = GetComponent<ClickTrigger>();
        playerEngineer = General.instance.GetComponent<PlayerEngineer>();
    }

    public void Finish()
    {
        enabled = false;
        clickTrigger.gameObject.SetActive(false);
    }

    public void GetGeneralAndPickUpThis()
    {
        clickTrigger.SetCanBeTriggeredByClick(false);
        playerEngineer.PickUpWood(this);
    }
}
