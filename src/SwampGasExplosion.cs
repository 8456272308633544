/*
 * A destroyable swamp gas hazard that, when hit or told by the network, sets off a series of
 * cannon explosions around itself, then may recharge after a random delay and resume its idle gas
 * animation. Its random draws use a private Random.State seeded from the object's position, so the
 * waits, offsets and sizes depend only on that position and the order of draws. Local explosions
 * and recharges are reported through MultiplayerHandler, and UpdateStateFromMultiplayer applies
 * remote ones, cancelling any pending reload. Explosions start only while a charge is held.
 */
using Mirror;
using NaughtyAttributes;
using System.Collections;
using UnityEngine;

public class SwampGasExplosion : Destroyable, IHandableMultiplayerObject, IMultiplayerObject, IPosition
{
	public ushort MultiplayerId { get; set; }
	public Vector2 Position { get => _position; }
	public float PositionX { get => _position.x; }

	[SerializeField]
	private bool rechargeable = true;
	[SerializeField, Range(1, 10)]
	private int numberOfExplosions = 3;
	[SerializeField, Range(1, 10)]
	private float rangeOfExplosions = 2;
	[Space, SerializeField, Range(15, 90)]
	private float avarageReloadTime = 45f;

	private bool _randomGasShowStarted;
	private bool _hasCharge = true;
	private Coroutine reloadRoutine;
	private SpriteRenderer _spriteRenderer;
	private SpriteAnimator _spriteAnimator;
	private Vector2 _position;
	private Random.State _lastRandomState;
	/// <summary>
	/// Looked up through the manager on every access rather than cached.
	/// </summary>
	private MultiplayerObjectsHandler<SwampGasExplosion> MultiplayerHandler => MultiplayerObjectManager.Instance.GetObjectsHandler<SwampGasExplosion>();

	private GasState _currentState = GasState.Idle;
	private enum GasState : byte
	{
		Exploding,
		Recharging,
		Idle,
	}
	/// <summary>
	/// Values match the bytes sent: ExplodeGas sends Convert.ToByte(byTeam1), so team 2 is 0 and
	/// team 1 is 1, and the reload sends Recharged as 2.
	/// </summary>
	private enum NetworkNewGasState : int
	{
		ExplodedByTeam2,
		ExplodedByTeam1,
		Recharged
	}

	[Button]
	private void ExplodeTest()
    {
		Explode(true);
    }

	/// <summary>
	/// Reached from kill zones allowed to destroy destroyables; the blast's team carries over to
	/// the gas explosions.
	/// </summary>
	public override void Eliminate(Vector2 senderPosition, bool byTeam1)
	{
		Explode(byTeam1);
	}

	public void Explode(bool byTeam1)
    {
        if (_hasCharge)
            StartCoroutine(ExplodeGas(byTeam1));
    }

	public void UpdateStateFromMultiplayer(byte newState)
	{
		NetworkNewGasState newGasState = (NetworkNewGasState)newState;

		// Any incoming state replaces a pending local reload, so that reload will not later report
		// or recharge on its own.
		if (reloadRoutine != null)
		{
			StopCoroutine(reloadRoutine);
			reloadRoutine = null;
		}

		if (newGasState == NetworkNewGasState.ExplodedByTeam1 || newGasState == NetworkNewGasState.ExplodedByTeam2)
		{
			// An explosion message is ignored while a sequence is already running here.
			if (_currentState == GasState.Exploding)
				return;

			bool byTeam1 = newGasState == NetworkNewGasState.ExplodedByTeam1;
			// Charge is forced so the remote explosion plays even if this copy has not recharged
			// yet.
			_hasCharge = true;
			Explode(byTeam1);
		}
		else if (newGasState == NetworkNewGasState.Recharged)
		{
			GasRecharged();
		}
	}

	private IEnumerator ExplodeGas(bool byTeam1)
	{
		// Cleared at once so hits during the sequence cannot start a second one; it also ends the
		// RandomGasShow loop.
		_hasCharge = false;
		_currentState = GasState.Exploding;
		Vector2 origin = transform.position;
		_spriteAnimator.enabled = false;
		_spriteRenderer.sprite = null;

		MultiplayerHandler.ObjectStateChanged(MultiplayerId, System.Convert.ToByte(byTeam1));

		for (int i = 0; i < numberOfExplosions; i++)
		{

			// Each draw restores the saved state and stores it afterwards, so other code using
			// Random between yields does not shift this sequence.
			Random.state = _lastRandomState;
			float waitTime = Random.Range(.1f, .5f);
			_lastRandomState = Random.state;

			yield return CachedWaitTime.GetWaitTime(waitTime);

			Random.state = _lastRandomState;
			Vector2 position = origin + Random.insideUnitCircle * rangeOfExplosions;
			// Keeps y between -6 and 2: an offset past an edge is redrawn inside the band, e.g.
			// with range 2 a point above 2 gets a y from 0 to 2.
			if (position.y > 2)
				position.y = Random.Range(2 - rangeOfExplosions, 2);
			else if (position.y < -6)
				position.y = Random.Range(-6, -6 + rangeOfExplosions);

			// The first and last blasts are always big; the ones in between are random.
			bool isBig = (i == 0) || (i == numberOfExplosions - 1) || CachedMath.RandomBool;

			_lastRandomState = Random.state;

			ExplosiveManager.instance.ExplodeCanonHitExplosion(position, byTeam1, true, true, true, isBig);

		}

		_currentState = GasState.Idle;

		if (rechargeable)
			reloadRoutine = StartCoroutine(ReloadGasExplosion());
	}
	private IEnumerator ReloadGasExplosion()
	{
		Random.state = _lastRandomState;
		// Reload lasts the average plus or minus up to 10 seconds, e.g. 45 gives 35 to 55.
		float reloadTime = avarageReloadTime + Random.Range(-10f, 10f);
		_lastRandomState = Random.state;

		yield return CachedWaitTime.GetWaitTime(reloadTime);

		MultiplayerHandler.ObjectStateChanged(MultiplayerId, (int)NetworkNewGasState.Recharged);

		reloadRoutine = null;

		GasRecharged();
	}
	private void GasRecharged()
	{
		_hasCharge = true;
		_currentState = GasState.Idle;

		if (!_randomGasShowStarted)
			StartCoroutine(RandomGasShow());
	}

	private void Start()
	{
		_position = transform.position;
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_spriteAnimator = GetComponent<SpriteAnimator>();

		InitializeStartRandom();

		// Lower objects draw in front: y = -2 gives order 3000.
		_spriteRenderer.sortingOrder = (int)(transform.position.y * -1000) + 1000;
		_spriteRenderer.sprite = null;
		_spriteAnimator.Speed = Random.Range(0.8f, 1.2f);
		// Saved after the animator speed draw, so the first explosion sequence continues from this
		// point of the seeded stream.
		_lastRandomState = Random.state;

		MultiplayerHandler.RegisterNewObjectDelayed(this);

		if (!_randomGasShowStarted)
			StartCoroutine(RandomGasShow());
    }

	private IEnumerator RandomGasShow()
	{
		_randomGasShowStarted = true;

		// Waits one frame, then clears the sprite before the first idle animation starts.
		yield return null;
		_spriteRenderer.sprite = null;

		yield return CachedWaitTime.GetRandomWaitTimeInRange(3, 5);

		_spriteAnimator.enabled = true;

		// Plays the idle animation with a random flip every 3 to 10 seconds until the charge is
		// used.
		while (_hasCharge)
		{
			_spriteRenderer.flipX = Random.Range(0, 2) == 1;
			_spriteAnimator.PlayAnimationByIndex(0);

			yield return CachedWaitTime.GetRandomWaitTimeInRange(3, 10);
		}

		_spriteAnimator.enabled = false;
		_spriteRenderer.sprite = null;

		_randomGasShowStarted = false;
	}

	private void InitializeStartRandom()
    {
		Vector2 seed = transform.position;
		int x = (int)seed.x;
		int y = (int)seed.y;

		// Seed mixes the truncated coordinates, e.g. x = 2, y = -3 gives 1337 + 18 + 2 - 3 + 2 =
		// 1356.
		Random.InitState(1337 + (x * y * y) + x + y + x);
	}
}
