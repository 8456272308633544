/*
 * Base class for perks. A caller picks either Initialize or InitializeInMultiplayer, and each one
 * stores the team before running the subclass hook, so OnInitialize can read inTeam1. The
 * multiplayer path also sets initializedFromMultiplayer and, unless overridden, falls back to
 * OnInitialize.
 */
using System;

namespace Perks
{
    [Serializable]
    public abstract class Perk
    {
        protected bool inTeam1;
        protected bool initializedFromMultiplayer;

        public void Initialize(bool inTeam1)
        {
            this.inTeam1 = inTeam1;
            OnInitialize();
        }
        
        public void InitializeInMultiplayer(bool inTeam1)
        {
            this.inTeam1 = inTeam1;
            initializedFromMultiplayer = true;
            OnInitializeInMultiplayerLevel();
        }

        protected virtual void OnInitializeInMultiplayerLevel()
        {
            OnInitialize();
        }

        protected abstract void OnInitialize();

        public abstract void LevelEnded();
    }
}
