using UnityEngine;

/// <summary>
/// Turns a running crowd into the other army running the other way.
/// </summary>
public class RunningSoldiersChanger : MonoBehaviour
{
    [SerializeField] private RunningSoldiersUpdater soldiersUpdater;
    [SerializeField] private SpriteAnimatorController[] newControllers = new SpriteAnimatorController[0];

    public void ChangeSoldiersVisualAndDirection()
    {
        RunningSoldier[] soldiers = soldiersUpdater.Soldiers;
        for (int i = 0; i < soldiers.Length; i++)
            soldiers[i].ChangeVisualAndDirection(newControllers.RandomItem());
    }
}
