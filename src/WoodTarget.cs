/*
 * Tree the engineer can cut for wood. A click calls GetGeneralAndCutThis, which turns off its
 * click zone and asks PlayerEngineer.CutTree to do the work. That call is ignored while the player
 * carries wood. When the cut ends, Finish swaps in the empty-tree sprite, plays a falling-tree
 * effect in the tree's colour, hides the click trigger and marks the tree cut.
 */
using MainMenu;
using NaughtyAttributes;
using UnityEngine;

public class WoodTarget : MonoBehaviour, IEngineerTarget
{
    [SerializeField]
    private Tree.TreeType woodType;

    [SerializeField]
    private ClickTrigger clickTrigger;

    private bool cuted = false;

    private PlayerEngineer playerEngineer;

    private Vector2 position;

    private SpriteRenderer sprite;

    public Vector2 Position => position;

    public ClickTrigger ClickZone => clickTrigger;

    public bool Finished => cuted;

    private void Start()
    {
        position = transform.position;
        sprite = GetComponent<SpriteRenderer>();

        playerEngineer = General.instance.GetComponent<PlayerEngineer>();
    }

    [Button(null, EButtonEnableMode.Always)]
    public void Finish()
    {
        enabled = false;

        // woodType picks the tree kind for both the empty sprite and the fall effect.
        sprite.sprite = EnviormentManager.instance.GetTreeEmpty((int)woodType, 4);
        Effects.instance.ShowTreeFall(position, woodType, 4, sprite.color);
        clickTrigger.gameObject.SetActive(false);

        // Makes Finished return true, so PlayerEngineer no longer switches this tree's click zone.
        cuted = true;
    }

    public void GetGeneralAndCutThis()
    {
        // Turned off before the request, so a second click cannot queue another cut.
        // PlayerEngineer re-enables the click triggers of unfinished targets when it rejects a
        // call or finishes other work.
        clickTrigger.SetCanBeTriggeredByClick(false);

        playerEngineer.CutTree(this);
    }
}
