/*
 * An artillery crew squad with its own hit counter and logic for walking into a nearby empty
 * cannon. OnInitialize sets hp from the squad info and fixes Soldiers[0] as aimer and Soldiers[1]
 * as reloader. A RepeatingAction periodically runs TryEnterCanon, which looks for an empty cannon
 * close to both the squad center and the move target and sends the crew to that cannon's slots. On
 * each update, once the officer, aimer and reloader all stand on their slots, the cannon receives
 * the squad and the crew vanishes. Hits kill the officer at half hp and the whole crew at zero.
 */
using UnityEngine;

public class SquadScriptArtillery : SquadScript {
    [Space]
    [SerializeField] private int hp = 4;

    [Space] [SerializeField] private float distanceToEnterCanon = 3;

    private int startHp;
    private bool alive = true;

    private PvtSoldier aimer;
    private PvtSoldier reloader;

    public bool Alive => alive;

    private RepeatingAction tryToEnterCanon;

    private bool enteringCanon;

    private EmptyCanon canonToEnter;
    private EmptyCanon closestCanon;

    public bool HasClosestCanon => closestCanon != null && closestCanon.IsEmpty;

    public EmptyCanon ClosestCanon => closestCanon;

    public int StartHp => startHp;

    /// <summary>
    /// Always true outside multiplayer; in multiplayer, true only for the squads of the local
    /// player's team.
    /// </summary>
    private bool CanEnterCanonBecauseIsLocalPlayer =>
        !LevelSettings.instance.IsMultiplayerLevel || AllSquadsScript.CurrentTeamIs1 == inTeam1;

    protected override void OnInitialize() {
        startHp = generalSquadInfo.MaxHealh;
        hp = startHp;
        // RepeatingAction is advanced by deltaTime in OnUpdate and runs TryEnterCanon with period
        // 1.
        tryToEnterCanon = new RepeatingAction(1, TryEnterCanon);

        // Needs at least two soldiers at initialization.
        aimer = Soldiers[0];
        reloader = Soldiers[1];
    }

    protected override void OnUpdate(float deltaTime) {
        tryToEnterCanon.Update(deltaTime);

        if (enteringCanon && canonToEnter.IsEmpty && alive && CanEnterCanonBecauseIsLocalPlayer)
            CheckPositionsAndEnterCanon();
    }

    protected override void OnSquadTargetToMoveChanged() {
        // Recomputed only when the move target changes. The search is limited to
        // distanceToEnterCanon.
        closestCanon =
            AllSquadsScript.SquadArtilleryCanonsUpdater.TryGetClosestCanonTo(SquadTargetToMove, distanceToEnterCanon);
    }

    public void Hit(int damage, ushort soldierId) {
        if (!alive)
            return;

        hp -= damage;

        // One death is reported for each point of damage.
        for (int i = 0; i < damage; i++) 
            AllSquadsScript.SoldierDied(multiplayerInfo, soldierId, DeathCaseForNetwok.Other);

        // Uses integer division: for startHp 4 the limit is 4 - 2 = 2, and for startHp 5 it is 5 -
        // 2 = 3.
        if (hp <= startHp - startHp / 2 && HasOfficer) {
            officer.NotifyMultiplayerOnDeath = false;
            officer.Kill();
        }

        if (hp <= 0) {
            alive = false;

            enteringCanon = false;
            canonToEnter = null;

            for (int j = Soldiers.Count - 1; j >= 0; j--) {
                var s = Soldiers[j];
                // Deaths were already reported per damage point above, so each Kill is told not to
                // notify the network.
                s.NotifyMultiplayerOnDeath = false;
                s.Kill();
            }
        }
    }

    public void Vanish() {
        if (HasOfficer)
            officer.Vanish();
        for (int i = Soldiers.Count - 1; i >= 0; i--) 
            Soldiers[i].Vanish();
    }

    /// <summary>
    /// For startHp 4, hp 2 or less yields 3, and anything higher yields 6.
    /// </summary>
    public int GetHpAsCanon() => hp <= startHp / 2 ? 3 : 6;

    private void CheckPositionsAndEnterCanon() {
        bool officerAtCanonPosition;

        // Unity's Vector2 == compares within a tiny tolerance, so the officer must actually have
        // reached the slot. A squad without an officer skips this check.
        if (HasOfficer)
            officerAtCanonPosition = officer.Position == canonToEnter.OfficerPosition;
        else
            officerAtCanonPosition = true;

        // A crew with any count other than two soldiers never enters.
        if (Soldiers.Count != 2)
            return;

        bool aimerAtCanonPosition = aimer.Position == canonToEnter.AimerPosition;
        bool reloaderAtCanonPosition = reloader.Position == canonToEnter.ReloaderPosition;

        if (!officerAtCanonPosition || !aimerAtCanonPosition || !reloaderAtCanonPosition)
            return;
        
        canonToEnter.SquadCome(this);
        
        Vanish();
    }

    private void TryEnterCanon() {
        if (!alive)
            return;

        var emptyCanons = AllSquadsScript.emptyCanons;

        int count = emptyCanons.Count;

        // Squared distances avoid square roots: a distance of 3 is compared as 9.
        float distanceToEnterCanonSqr = distanceToEnterCanon * distanceToEnterCanon;
        var squadCenter = ActualCenterOfSquad();

        for (int i = 0; i < count; i++) {
            var canon = emptyCanons[i];

            var canonPos = canon.Position;

            // The squad's current center and its move target must both be near the same cannon.
            if (squadCenter.SqrDistanceBetweenLessThen(canonPos, distanceToEnterCanonSqr) &&
                SquadTargetToMove.SqrDistanceBetweenLessThen(canonPos, distanceToEnterCanonSqr)) {
                enteringCanon = true;
                canonToEnter = canon;
                GoToEnterCanon(canon);
                return;
            }
        }

        // When no cannon qualifies, any pending entry is cancelled.
        enteringCanon = false;
        canonToEnter = null;
    }

    private void GoToEnterCanon(EmptyCanon canon) {
        Vector2 pos;

        if (HasOfficer) {
            pos = canon.OfficerPosition;
            officer.FinalPosition = pos;
            officer.TargetToMove = pos;
        }

        if (Soldiers.Count == 2) {
            pos = canon.AimerPosition;
            aimer.FinalPosition = pos;
            aimer.TargetToMove = pos;

            pos = canon.ReloaderPosition;
            reloader.FinalPosition = pos;
            reloader.TargetToMove = pos;
        }
    }
}
