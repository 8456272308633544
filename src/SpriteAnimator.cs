using System;
using UnityEngine;

/// <summary>
/// Plays one animation of its SpriteAnimatorController at a time on this object's SpriteRenderer,
/// frame by frame as time passes, scaled by Speed. A looping animation starts over after its last
/// frame; any other one raises AnimationEnd after its last frame has shown, holding that frame, or
/// goes on to its next animation first when it names one. Culled, or with CullAutomatic while off
/// the big camera view (widened by AdditionalCullingSize), the animation waits where it is.
/// Setting Controller starts the controller's first animation.
/// </summary>
public class SpriteAnimator : MonoBehaviour
{
    public enum CullingMode { AlwaysAnimate, CullAutomatic }
    /// <summary>
    /// Which position the camera check reads: the world position or, for objects whose parent sits
    /// at the origin, the cheaper local one.
    /// </summary>
    public enum PositionType { Position, LocalPosition }

    [SerializeField] private SpriteAnimatorController controller;
    [SerializeField] private float speed = 1f;
    [SerializeField] private CullingMode cullMode = CullingMode.CullAutomatic;
    [SerializeField] private PositionType typeOfPosition = PositionType.Position;
    [SerializeField] private float additionalCullingSize;

    private SpriteRenderer spriteRenderer;
    private SpriteAnimation currentAnimation;
    // Frames shown since the start, so a reversed animation counts the same way.
    private int frameIndex;
    private float frameTime;
    private bool ended;

    public event Action AnimationEnd;

    public SpriteAnimatorController Controller
    {
        get => controller;
        set
        {
            controller = value;
            PlayAnimationByIndex(0);
        }
    }

    public float Speed { get => speed; set => speed = value; }
    public CullingMode CullMode { get => cullMode; set => cullMode = value; }
    public PositionType TypeOfPosition { get => typeOfPosition; set => typeOfPosition = value; }
    public float AdditionalCullingSize { get => additionalCullingSize; set => additionalCullingSize = value; }
    public bool Culled { get; set; }
    public SpriteAnimation CurrentAnimation => currentAnimation;

    private void OnEnable()
    {
        if (currentAnimation == null && controller != null)
        {
            PlayAnimationByIndex(0);
        }
    }

    public void PlayAnimation(string animationName)
    {
        PlayAnimation(Animator.StringToHash(animationName));
    }

    public void PlayAnimation(int animationHash)
    {
        PlayAnimation(controller.GetAnimation(animationHash));
    }

    public void PlayAnimationByIndex(int index)
    {
        PlayAnimation(controller.GetAnimationByIndex(index));
    }

    /// <summary>
    /// Starts the animation from its first frame, also when it is already playing.
    /// </summary>
    public void PlayAnimation(SpriteAnimation animation)
    {
        currentAnimation = animation;
        frameIndex = 0;
        frameTime = 0f;
        ended = false;
        ShowFrame();
    }

    /// <summary>
    /// Goes on with the animation of the same name in the new controller, at the same frame and
    /// time, e.g. the same soldier drawn wounded.
    /// </summary>
    public void SetControllerAndPlaySameAnimation(SpriteAnimatorController newController)
    {
        if (currentAnimation == null)
        {
            Controller = newController;
            return;
        }

        controller = newController;
        currentAnimation = newController.GetAnimation(Animator.StringToHash(currentAnimation.Name));
        ShowFrame();
    }

    private void Update()
    {
        if (currentAnimation == null || ended || Culled)
            return;
        if (cullMode == CullingMode.CullAutomatic && !CachedMath.InCameraViewBig(PositionX, additionalCullingSize))
            return;

        frameTime += Time.deltaTime * speed;
        float frameLenght = GetFrameLenght();
        if (frameTime < frameLenght)
            return;

        frameTime -= frameLenght;
        if (frameIndex + 1 < currentAnimation.FramesCount)
        {
            frameIndex++;
            ShowFrame();
        }
        else if (currentAnimation.Loop)
        {
            frameIndex = 0;
            ShowFrame();
        }
        else
        {
            if (currentAnimation.HasAnimationOnEnd)
                PlayAnimation(currentAnimation.NextAnimationHash);
            else
                ended = true;
            AnimationEnd?.Invoke();
        }
    }

    private float PositionX => typeOfPosition == PositionType.LocalPosition ? transform.localPosition.x : transform.position.x;

    private float GetFrameLenght()
    {
        if (currentAnimation.FrameLenghtType == SpriteAnimation.FrameRateType.Curved)
            return currentAnimation.FrameLenght * currentAnimation.FrameLenghtCurve.Evaluate(frameIndex / (float)currentAnimation.FramesCount);
        return currentAnimation.FrameLenght;
    }

    private void ShowFrame()
    {
        if (spriteRenderer == null)
            spriteRenderer = GetComponent<SpriteRenderer>();

        int count = currentAnimation.FramesCount;
        // The frame index may be past the end after switching to a shorter animation.
        int shownFrame = Mathf.Min(frameIndex, count - 1);
        spriteRenderer.sprite = currentAnimation.Frames[currentAnimation.reverse ? count - 1 - shownFrame : shownFrame];
        if (currentAnimation.ChangeSpriteColor)
            spriteRenderer.color = currentAnimation.ColorsGradient[shownFrame];
    }
}
