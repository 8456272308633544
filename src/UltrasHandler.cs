/*
 * Per-team store of ultras keyed by UltraType, each wrapped with its reload timer and canvas
 * button. StartUltra launches an ultra and starts its reload only when that ultra reports success.
 * Update advances every timer, and a finished reload is forwarded to AllSquadsController with this
 * handler's team. Button updates are suppressed while the team is not the one in control, and
 * OnTeamChanged refreshes them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UltrasHandler : IUpdate
{
    private bool isTeam1;

    public event Action<Vector2, UltraBase> UltraStarted;

    private Dictionary<UltraType, UltraInfo> ultraAttacks = new Dictionary<UltraType, UltraInfo>();

    public UltrasHandler(bool isTeam1)
    {
        this.isTeam1 = isTeam1;
    }

    public void AddUltra(UltraBase newUltra)
    {
        // A second ultra of a type already added is ignored, and the first one stays.
        if (ultraAttacks.ContainsKey(newUltra.Type))
            return;

        CanvasManager canvas = CanvasManager.instance;
        UltraType type = newUltra.Type;
        // Decided once here and then kept current only through OnTeamChanged.
        bool activeTeam = (isTeam1 == AllSquadsController.instance.CurrentTeamIs1);

        ultraAttacks.Add(type, new UltraInfo(newUltra, type, canvas.ultraButtons[type], activeTeam, this));
    }

    public bool StartUltra(UltraType ultraType, Vector2 position)
    {
        // Throws KeyNotFoundException for a type never added through AddUltra.
        UltraInfo infoData = ultraAttacks[ultraType];
        bool wasStarted = infoData.ultra.StartUltra(position, isTeam1);
        if (wasStarted)
        {
            infoData.StartReload();
            // Raised only after the reload has begun.
            UltraStarted?.Invoke(position, infoData.ultra);
        }

        return wasStarted;
    }

    public void Update(float deltaTime)
    {
        foreach (KeyValuePair<UltraType, UltraInfo> pair in ultraAttacks)
        {
            pair.Value.UpdateReload(deltaTime);
        }
    }

    public void OnTeamChanged()
    {
        bool activeTeam = (isTeam1 == AllSquadsController.instance.CurrentTeamIs1);
        foreach (KeyValuePair<UltraType, UltraInfo> pair in ultraAttacks)
        {
            pair.Value.OnTeamChanged(activeTeam);
        }
    }

    public void OnReloadEnded(UltraType type)
    {
        AllSquadsController.instance.OnUltraReloadEnded(type, isTeam1);
    }

    public void OnDestroy()
    {
        UltraStarted = null;
    }

    public UltraBase GetUltra(UltraType ultraType)
    {
        return ultraAttacks[ultraType].ultra;
    }

    private class UltraInfo
    {
        public UltraBase ultra;
        private bool isReloading;
        private bool inActiveTeam; // Блокировка кнопки и таймера, если заряжается в неактивной команде

        private ReloadButtonInfo button;

        private float timeToReload = 1;
        private float currentReloadedTime = 1;

        private UltraType type;

        private UltrasHandler ultrasHandler;

        public UltraInfo(UltraBase ultra, UltraType type, ReloadButtonInfo button, bool inActiveTeam, UltrasHandler handler)
        {
            this.ultra = ultra;
            this.type = type;
            timeToReload = ultra.TimeToReload;
            // Starting at the full reload time makes a new ultra ready at once, with isReloading
            // false.
            currentReloadedTime = timeToReload;
            this.button = button;
            this.inActiveTeam = inActiveTeam;

            ultrasHandler = handler;
        }

        public void UpdateReload(float deltaTime)
        {
            if (isReloading)
            {
                currentReloadedTime += deltaTime;

                // With timeToReload at 10, four seconds after StartReload the button gets 0.4.
                // Once the ratio reaches 1, reloading stops and OnReloadEnded fires once.
                float value = (currentReloadedTime / timeToReload);
                SetButtonReloadState(value);

                if (value >= 1)
                {
                    isReloading = false;
                    ultrasHandler.OnReloadEnded(type);
                }
            }
        }

        public void StartReload()
        {
            isReloading = true;
            currentReloadedTime = 0;
            SetButtonReloadState(0);
        }

        public void OnTeamChanged(bool inActiveTeam)
        {
            this.inActiveTeam = inActiveTeam;
            // The timer runs even for the inactive team, so a switch pushes the current fraction
            // to the button. After a finished reload the fraction can be slightly above 1.
            SetButtonReloadState(currentReloadedTime / timeToReload);
        }

        private void SetButtonReloadState(float reloadAmountNormalized)
        {
            if (!inActiveTeam)
                return;

            button.SetReloadState(reloadAmountNormalized);
        }
    }
}
