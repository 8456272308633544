/*
 * Drives a pooled selection-circle sprite through a small state machine advanced by
 * Update(deltaTime). StartAt places the circle, shows it at zero scale and white, and SetSize
 * scales it so its diameter matches a world size. Select then animates the scale along the
 * supplied curve for 0.4 s, and Fade eases the alpha from 1 to 0 over 0.3 s; both end by hiding
 * the object and returning to the idle state. CreateInstanceInScene builds one from the
 * environment's selection-circle prefab and keeps it hidden until StartAt.
 */
using UnityEngine;

public class SelectorVisualizer : IUpdate
{
	private enum VisualizerState
	{
		None,
		FadeAway,
		Select
	}

	private readonly GameObject gameObject;
	private readonly Transform circleTransform;
	private readonly SpriteRenderer spriteRenderer;
	
	private const float FullDiameterInUnits = 21.333334f;

	private Vector3 scale;

	#region Events consts

	private const float FadeAwayTime = 0.3f;
	private float fadeT;

	private const float SelectTime = 0.4f;
	private float selectT;
	private float startScale, endScale;

	private VisualizerState state;
	
	/// <summary>
	/// The constructor always assigns selectCurve, so this default is replaced by the curve that is
	/// passed in.
	/// </summary>
	private readonly AnimationCurve selectCurve = new AnimationCurve()
	{
		keys = new[]
		{
			new Keyframe(0, 1, 0.83f, 0.83f, 0, 0.082f),
			new Keyframe(1, 0, 0.12f, 0.12f, 0.078f, 0),
		}
	};
	#endregion


	public SelectorVisualizer(GameObject gameObject, AnimationCurve selectCurve)
	{
		this.gameObject = gameObject;
		circleTransform = gameObject.transform;
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		this.selectCurve = selectCurve;
	}

	public void Update(float deltaTime)
	{
		switch (state)
		{
			// fadeT rises by deltaTime/0.3 each frame; Mathf.Lerp clamps its t, so alpha stays
			// within 0 to 1 until the object is disabled once fadeT reaches 1.
			case VisualizerState.FadeAway:
			{
				fadeT += deltaTime / FadeAwayTime;
				float easeT = CachedMath.EaseInOutCubic(fadeT);

				Color color = spriteRenderer.color;
				color.a = Mathf.Lerp(1, 0, easeT);
				spriteRenderer.color = color;

				if (fadeT >= 1f)
					Disable();
				break;
			}

			// A curve value of 1 gives startScale and 0 gives endScale; LerpUnclamped lets the
			// curve overshoot past either one.
			case VisualizerState.Select:
			{
				selectT += deltaTime / SelectTime;
				float t = selectCurve.Evaluate(selectT);
				
				float scaleValue = Mathf.LerpUnclamped(endScale, startScale, t);
				scale.x = scaleValue;
				scale.y = scaleValue;
				scale.z = scaleValue;
				circleTransform.localScale = scale;

				if (selectT >= 1f)
					Disable();

				break;
			}
		}
	}
	

	/// <summary>
	/// Divides by the sprite's full diameter in units, so a diameter of half that value gives scale
	/// 0.5. It also stops any running animation.
	/// </summary>
	public void SetSize(float diameter)
	{
		float newScale = diameter / FullDiameterInUnits;
		scale.x = newScale;
		scale.y = newScale;
		scale.z = newScale;

		circleTransform.localScale = scale;
		state = VisualizerState.None;
	}

	public void StartAt(Vector2 position)
	{
		circleTransform.position = position;
		circleTransform.localScale = Vector3.zero;
		spriteRenderer.color = Color.white;
		state = VisualizerState.None;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Starts from the scale last set by SetSize, because scale.x holds that value.
	/// </summary>
	public void Select()
	{
		selectT = 0;
		startScale = scale.x;
		state = VisualizerState.Select;
	}

	public void Fade()
	{
		fadeT = 0;
		state = VisualizerState.FadeAway;
	}
	
	private void Disable()
	{
		state = VisualizerState.None;
		gameObject.SetActive(false);
	}
	
	public static SelectorVisualizer CreateInstanceInScene(AnimationCurve curve)
	{
		GameObject selectionCircle = Object.Instantiate(EnviormentManager.instance.GetSelectionCircle());
		selectionCircle.SetActive(false);
		return new SelectorVisualizer(selectionCircle, curve);
	}
}
