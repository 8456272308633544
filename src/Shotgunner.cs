/*
 * Soldier that fires shotguns: each shot sends fractionCount pellets, and every pellet is resolved
 * by ShotgunFraction.HitAt. The nested ShotgunShootAction counts time and ammo; once its wait has
 * passed it takes one round and calls PerformShotgunShoot, repeating with the same interval until
 * the ammo runs out. When the last round is spent, the soldier clears its current action, and
 * reloading refills the ammo to maxAmmoCount.
 */
using System;
using UnityEngine;
using NaughtyAttributes;

public class Shotgunner : PvtSoldier {
	private const float MINPOSITION = -7;
	private const float MAXPOSITION = 2.5f;
	[Header("Настройки дробовика")]
	[SerializeField, MinMaxSlider(0.1f, 5f)]
	private Vector2 waitBeforeNextShot = new Vector2(1, 2);
	[Space] [SerializeField] private float fractionSpreadingRadius = 2.5f;
	[SerializeField] private int maxAmmoCount = 2;
	[SerializeField] private int fractionCount = 3;

	[Space]
	[SerializeField]
	private ShotgunFraction fraction = new ShotgunFraction();

	private ShotgunShootAction shotgunShootAction;

	protected override void InitializeActions()
	{
		base.InitializeActions();
		// The action is created after the base actions so that SetActionsArray can list it next to
		// bayonetFightAction and reloadAction.
		shotgunShootAction = new ShotgunShootAction(StartShotgunShoot, CanStartShootAction, this);
		shotgunShootAction.CurrentAmmoCount = maxAmmoCount;
	}

	protected override void SetActionsArray()
	{
		aviableActions = new SoldierAction[]
		{
			bayonetFightAction,
			shotgunShootAction,
			reloadAction,
		};
	}

	private ShotgunShootAction StartShotgunShoot()
	{
		// Seeding from SoldierSeed makes the wait roll the same for a given seed; it also resets
		// Unity's shared random state.
		UnityEngine.Random.InitState(SoldierSeed);
		var waitTimeRange = generalSquadInfo.WaitBeforeShoot; 
		float timeToWait = UnityEngine.Random.Range(waitTimeRange.x, waitTimeRange.y);
		currentActionState = CurrentActionState.ShotgunShoot;
		return shotgunShootAction.StartShoot(timeToWait);
	}

	public void PerformShotgunShoot()
	{
		ShootsManager.instance.ShowRifleShoot(currentPosition, !EnemyIsRight, ThisSpriteRenderer.sortingOrder, true);

		float coordX = currentPosition.x - CachedMath.CameraPositionX;

		if (CachedMath.InCameraViewBig(currentPosition.x))
		{
			AudioManager.instance.PlayRifleShotSound(headSquadScript.ActualSoldiersType, coordX);
			MoveCamera.instance.AddToShakeCamera(0.003f, 0.07f, 2);
		}
		else
		{
			AudioManager.instance.PlayFarRifleShotSound(headSquadScript.ActualSoldiersType, coordX);
		}

		SetAnimation(PvtAnimationType.Shoot, false);

		if (TargetToKill == null)
			ChooseTargetToKill();

		// Pellets are fired only when there is a target that is still active in the hierarchy and
		// this soldier is not moving; the sound, camera shake and animation play either way.
		if (TargetToKill != null && !IsMoving && TargetToKill.gameObject.activeInHierarchy)
		{
			Vector2 targetPosition = TargetToKill.Position;
			
			for (int i = 0; i < fractionCount; i ++)
			{
				Vector2 targetPos = targetPosition;

				// The first pellet strays by at most one unit; the others stray up to
				// fractionSpreadingRadius times ShootCoefficient, for example up to 2.5 units with
				// the default radius and a coefficient of 1.
				if (i == 0)
					targetPos += UnityEngine.Random.insideUnitCircle;
				else
					targetPos += UnityEngine.Random.insideUnitCircle * (fractionSpreadingRadius * headSquadScript.ShootCoefficient);

				// A pellet above 2.5 or below -7 is pulled back inside by a random 0 to
				// fractionSpreadingRadius, so pellets do not all stack on the limit.
				if(targetPos.y > MAXPOSITION)
					targetPos.y = MAXPOSITION - UnityEngine.Random.Range(0f, fractionSpreadingRadius);
				else if(targetPos.y < MINPOSITION)
					targetPos.y = MINPOSITION + UnityEngine.Random.Range(0f, fractionSpreadingRadius);
				
				fraction.HitAt(targetPos);
			}
		}

		ChooseTargetToKill();
		
		// The action takes its round before calling this method, so the count is already 0 after
		// the last shot.
		if (shotgunShootAction.CurrentAmmoCount == 0)
		{
			HasAmmo = false;
			currentAction = null;
			currentActionState = CurrentActionState.None;
		}
	}

	protected override void OnRifleReloadEnd()
	{
		shotgunShootAction.CurrentAmmoCount = maxAmmoCount;
	}

	private class ShotgunShootAction : SoldierAction
	{
		public int CurrentAmmoCount { get; set; }
		private float timeToWait;
		private float passedTime;

		private readonly Shotgunner shotgunner;
		
		public ShotgunShootAction(Func<SoldierAction> startAction, Func<bool> canStartAction,
			Shotgunner shotgunner) : base(startAction, canStartAction)
		{
			this.shotgunner = shotgunner;
		}

		public override void Update(float deltaTime)
		{
			passedTime += deltaTime;
			// With a wait of 1.5 s and 2 rounds, shots fire at 1.5 s and 3.0 s, because passedTime
			// goes back to 0 after each one.
			if (passedTime >= timeToWait && CurrentAmmoCount > 0)
			{
				passedTime = 0;
				CurrentAmmoCount--;
				shotgunner.PerformShotgunShoot();
			}
		}

		public ShotgunShootAction StartShoot(float startWaitTime)
		{
			passedTime = 0;
			timeToWait = startWaitTime;
			return this;
		}
	}
}
