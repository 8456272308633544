using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detect enemies which are colser to ally soldiers.
/// </summary>
public abstract class CloserEnemies : MonoBehaviour
{
    /// <summary>
    /// All find enemies.
    /// </summary>
    public List<Killable> closerEnemies = new List<Killable>(16);
    protected GeneralSettings soldier;
    
    public abstract Vector2 SearchSize { get; }

    /// <summary>
    /// Set up components.
    /// </summary>
    public abstract void Initialize();

    public abstract void OnDead();

    /// <summary>
    /// Passes true while at least one enemy is listed, so an empty list ends the bayonet fight. The
    /// soldier field must be assigned before this is called.
    /// </summary>
    public void SetBayonetFight() => soldier.SetBayonetFight(closerEnemies.Count != 0);

    /// <summary>
    /// Find a closer enemy.
    /// </summary>
    public virtual void TryFindCloserEnemies() { }

    /// <summary>
    /// Add an enemy to the closer enemies.
    /// </summary>
    public abstract void AddEnemyToCloserEnemies(Killable enemy);

    /// <summary>
    /// Clear all enemies.
    /// </summary>
    public virtual void ClearCloserEnemies() => closerEnemies.Clear();
}
