/*
 * Runs a timed reload for one team's back cannons, advanced by an external caller through Update.
 * Reload resets progress to zero and marks the reload in CreateBackCanons. Each Update adds the
 * elapsed time, sends the finished fraction to the shared cannon button, and at 1 or more ends the
 * reload, sets CanCanonShoot and passes this handler to the end callback. The button is updated
 * only while this handler's team is the selected one, so OnTeamChanged sends the current fraction
 * again.
 */
using System;
using UnityEngine;

public class BackCanonsHandler : IUpdateEndable
{
    public bool CanCanonShoot { get; set; } = true;

    private bool isTeam1;
    private AllSquadsController allSquadsController;

    private float timeToReload = 1f;
    private bool isReloading;
    private float currentReloadedTime = 1f;

    private Action<IUpdateEndable> onReloadEnded;

    public BackCanonsHandler(bool isTeam1, AllSquadsController allSquads, Action<IUpdate> onReloadEnd)
    {
        this.isTeam1 = isTeam1;
        this.allSquadsController = allSquads;
        this.onReloadEnded = onReloadEnd;
    }

    public void Reload(float timeToReload)
    {
        this.isReloading = true;
        this.timeToReload = timeToReload;
        this.currentReloadedTime = 0f;
        CreateBackCanons.instance.SetReloadState(true, isTeam1);
        SetButtonReloadState(0f);
    }

    public void Update(float deltaTime)
    {
        if (isReloading)
        {
            currentReloadedTime += deltaTime;
            // Progress is the fraction of the reload that has elapsed: with timeToReload 2 and 0.5
            // s elapsed it is 0.25, and after 2 s it is 1, which ends the reload.
            float reloadAmountNormalized = currentReloadedTime / timeToReload;
            SetButtonReloadState(reloadAmountNormalized);

            if (reloadAmountNormalized >= 1f)
            {
                isReloading = false;
                CanCanonShoot = true;
                CreateBackCanons.instance.SetReloadState(false, isTeam1);
                onReloadEnded?.Invoke(this);
            }
        }
    }

    public void OnTeamChanged()
    {
        SetButtonReloadState(currentReloadedTime / timeToReload);
    }

    public void SetActionOnEnd(Action<IUpdateEndable> onEnd)
    {
        onReloadEnded = onEnd;
    }

    public void ClearOnEndAction()
    {
        onReloadEnded = null;
    }

    private void SetButtonReloadState(float reloadAmountNormalized)
    {
        // Both teams share one button, so the handler for the team not in view leaves it alone.
        if (this.isTeam1 != allSquadsController.CurrentTeamIs1)
        {
            return;
        }

        CanvasManager.instance.canonButton.SetReloadState(reloadAmountNormalized);
    }
}
