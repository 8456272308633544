/*
 * Base for soldiers that belong to a SquadScript found in a parent object. Initialize links the
 * squad and its GeneralSquadInfo, then rolls run and rush speeds from the soldier's seed, so other
 * members that read headSquadScript or generalSquadInfo need it to have run first. The class also
 * tests clicks against a fixed rectangle around the soldier, ranks click priority, borrows and
 * returns pooled selection signs, and turns shots, grenades and explosions into damage that either
 * kills the soldier or is reported to AllSquadsController.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class SquadSoldier : GeneralSettings, IClickable
{
	[Header("Область клика по солдату")]
	private static readonly Vector2 offset = new Vector2(0, 0.56f);
	private static readonly Vector2 size = new Vector2(2.5f, 2.75f);

	/// <summary>
	/// Returned as SoldierSeed, which seeds Unity's random generator for this soldier's speed
	/// rolls.
	/// </summary>
	public int seed;
	protected SquadScript headSquadScript;
	public SquadScript HeadSquadScript { get { return headSquadScript; } }

	private SquadIsActiveSign squadIsActiveSign;
	private bool hasSquadIsActiveSign;
	private AddSquadSign addSquadSign;
	protected GeneralSquadInfo generalSquadInfo;
	
	public int ClickPriority
	{
		get
		{
			// A dead soldier gives -1, a live one from the other team 0 and a live one from the
			// current team 1 (-1 + 1 * 2).
			int alive = Convert.ToInt32(IsAlive);
			int isFriendly = Convert.ToInt32(headSquadScript.inTeam1 == AllSquadsController.instance.CurrentTeamIs1) + 1;
			return -1 + alive * isFriendly;
		}
	}

	protected SquadSoldiersInfoSprites SquadInfo
	{
		get { return headSquadScript.SquadSpritesInfo; }
	}

	protected SquadSoldier()
	{}

	public override int SoldierSeed { get { return seed;} }
	
	
	public bool ClickInSoldiersClickZone(Vector2 clickPos)
	{
		// pointA is the top-left corner and pointB the bottom-right; at position (0,0) they come
		// to (-1.25, 1.935) and (1.25, -0.815).
		Vector2 pointA = new Vector2(currentPosition.x + offset.x, currentPosition.y + offset.y);

		pointA.x -= size.x / 2.0f;
		pointA.y += size.y / 2.0f;

		Vector2 pointB = pointA;
		pointB.x += size.x;
		pointB.y -= size.y;

		return CachedMath.PositionInsideRectangleCorners( clickPos, pointA, pointB);
	}
	
	protected override void SetComponetnts()
	{
		base.SetComponetnts();
	}

	public override void Initialize()
	{
		base.Initialize ();
		// The squad has to be found first, because every setting below is read from its
		// GeneralSquadInfo.
		headSquadScript = GetComponentInParent<SquadScript>();
		generalSquadInfo = headSquadScript.GeneralSquadInfo;
		
		ignoreDeath |= generalSquadInfo.IgnoreDeathFlags;

		// The same seed always gives the same run and rush speeds.
		Random.InitState(SoldierSeed);
		var runrange = generalSquadInfo.RunSpeedRange;
		runningSpeed = Random.Range(runrange.x, runrange.y);
		var rushrange = generalSquadInfo.RushSpeedRange;
		rushSpeed = Random.Range(rushrange.x, rushrange.y); 
		
		health = generalSquadInfo.MaxHealh;

		FinalPosition = TargetToMove;
		speed = runningSpeed;
		LayerOrder();
	}
	
	public override void LayerOrder()
	{
		ThisSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(currentPosition.y);
	}

	public void SetRenderOfActiveSprite(bool value)
	{
		if(!IsAlive)
			return;
		
		if (value)
		{
			// The assignment inside the condition records whether the pool returned a sign, so the
			// pool is only asked when none is held; dead soldiers are skipped entirely.
			if (!hasSquadIsActiveSign && (hasSquadIsActiveSign = Pool.instance.TryGetSquadIsActiveSign(myTransform, out squadIsActiveSign)))
				squadIsActiveSign.SetSortingOrder (-4000);
		}
		else
			TryReturnSquadIsActiveSign ();
	}

	void IClickable.OnClick(ClickState clickState)
	{
		headSquadScript.ActivateThisSquad ();
	}

	public void TryAddSquads()
	{
		if(headSquadScript.IsActive == SquadActiveState.NotActive)
			headSquadScript.TryAddSquads();
	}

	protected override float CaclulateChanceToKillBayonet ()
	{
		// The result is kept between 0 and MaxRandomValueToKillBatonet - 10; a moving target
		// lowers it by 15 and a target in full cover by another 5.
		return Mathf.Clamp(MinChanceBayonet * UnityEngine.Random.Range (0.8f, 1.2f) +  
			BayonetSkill * UnityEngine.Random.Range (0.7f, 1.3f) -
			TargetToKill.BayonetSkill * UnityEngine.Random.Range (0.7f, 1.3f) - 
			Convert.ToInt32(TargetToKill.IsMoving)*15 - 
			Convert.ToInt32(TargetToKill.HasFullCover)*5, 0, MaxRandomValueToKillBatonet - 10);
	}

	public void SetHeadSquadForSoldier(GameObject currentSquad)
	{
		headSquadScript = currentSquad.GetComponent<SquadScript> ();
	}

	protected void TryReturnSquadIsActiveSign()
	{
		if (hasSquadIsActiveSign)
		{
			Pool.instance.ReturnSquadIsActiveSign (squadIsActiveSign);
			squadIsActiveSign = null;
			hasSquadIsActiveSign = false;
		}
	}

	protected void TryReturnAddSquadSign()
	{
		if (addSquadSign != null)
		{
			Pool.instance.ReturnAddSquadSign (addSquadSign);
			addSquadSign = null;
		}
	}

	public void SetRenderOfAddSquadSign(bool value)
	{
		if (value)
		{
			if (addSquadSign == null)
				addSquadSign = Pool.instance.TryGetAddSquadSign (myTransform);
		}
		else
			TryReturnAddSquadSign ();
	}

	protected virtual void UpdateAnimatorByDamage(int newHp)
	{
	}

	public void ApplyDamage(int damage)
	{
		// Artillery squads get the damage passed on before the death check, so they see lethal
		// hits as well.
		health -= damage;

		if (headSquadScript.squadSpawnType == InfantrySquadType.Artillery)
			((SquadScriptArtillery)headSquadScript).Hit(damage, MultiplayerId);

		if (health <= 0)
			Kill ();
		else
		{
			AllSquadsController.instance.SoldierDamaged(headSquadScript.MultiplayerInfo, MultiplayerId, (byte)damage);
			deathCause = Killable.DiedBy.Other;
			UpdateAnimatorByDamage(health);
		}
	}

	public override void Shooted(bool canBeKilled)
	{
		if(!canBeKilled || !IsAlive)
			return;

		ApplyDamage (1);
	}

	public override void Exploded(int damage, bool canBeKilled)
	{
		if (!IsAlive)
			return;

		if (deathCause == Killable.DiedBy.Explosion && LevelSettings.instance.IsMainPlayer && headSquadScript.CanBeScaredByExplosion)
			headSquadScript.ScareByExplosion (Position, SoldierSeed);

		if(!canBeKilled)
			return;

		// Each point of explosion damage removes 6 health, compared with 1 for a shot and 2 for a
		// grenade.
		ApplyDamage (6 * damage);
	}
	public override void ExplodedByGrenade (bool canBeKilled)
	{
		if(!canBeKilled || !IsAlive)
			return;

		ApplyDamage (2);
	}


	/// <summary>
	/// Switches between the two speeds rolled in Initialize and sets the animator's Rush flag to
	/// match.
	/// </summary>
	public virtual void SetRush(bool value)
	{
		if (value)
			speed = rushSpeed;
		else 
			speed = runningSpeed;
		
		MyAnimator.SetBool("Rush", value);
	}
}
