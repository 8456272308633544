using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// the game's own frame animation (SpriteAnimator playing a SpriteAnimatorController) as its users drive it.
public class SpriteAnimationTests : World
{
    private static Sprite[] Sprites(int count) =>
        Enumerable.Range(0, count).Select(_ => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f))).ToArray();

    /// <summary>
    /// Constant rate at 0.1 s a frame; every tick count below is worked from this.
    /// </summary>
    private static SpriteAnimation Clip(string name, Sprite[] frames, bool loop) =>
        new SpriteAnimation(name, frames, SpriteAnimation.FrameRateType.Constant, 0.1f, AnimationCurve.Constant(0, 1, 1), false, new Gradient(), loop, false, string.Empty);

    private static SpriteAnimatorController Controller(params SpriteAnimation[] clips)
    {
        SpriteAnimatorController controller = ScriptableObject.CreateInstance<SpriteAnimatorController>();
        Set(controller, "animations", clips);
        return controller;
    }

    private static void MainCamera()
    {
        GameObject camera = Make("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.SetActive(true);
    }

    [Fact]
    public void ChangerPlaysNamedAnimationsFrameByFrame()
    {
        MainCamera();
        Sprite[] hit = Sprites(2), wave = Sprites(3), woundedWave = Sprites(3);
        GameObject flag = Make("Flag", typeof(SpriteRenderer), typeof(SpriteAnimator), typeof(SpriteAnimatorAnimationChanger));
        SpriteAnimator animator = flag.GetComponent<SpriteAnimator>();
        SpriteAnimatorAnimationChanger changer = flag.GetComponent<SpriteAnimatorAnimationChanger>();
        SpriteRenderer renderer = flag.GetComponent<SpriteRenderer>();
        Set(animator, "controller", Controller(Clip("Hit", hit, false), Clip("Wave", wave, true)));
        Set(changer, "animationNameOnStart", "Wave");
        int changed = 0, ended = 0;
        Get<UnityEvent>(changer, "animationChanged").AddListener(() => changed++);
        animator.AnimationEnd += () => ended++;
        flag.SetActive(true);

        // 0.1 s frames, 0.07 s ticks: Wave loops 0, 1, 2, 2, 0.
        Sprite[] seen = Enumerable.Range(0, 5).Select(_ => { Frames(1, 0.07f); return renderer.sprite; }).ToArray();
        // Elapsed 0.07 to 0.35 s gives frame floor(t / 0.1) mod 3: 0, 1, 2, 2, 0.
        Assert.Equal(new[] { wave[0], wave[1], wave[2], wave[2], wave[0] }, seen);
        // The start animation does not raise animationChanged; only ActivateAnimationByName does.
        Assert.Equal(0, changed);

        // A wounded look goes on at the same frame.
        Frames(1, 0.07f);
        // At 0.42 s the frame is 4 mod 3 = 1, and the new controller keeps that frame index.
        animator.SetControllerAndPlaySameAnimation(Controller(Clip("Wave", woundedWave, true)));
        Assert.Same(woundedWave[1], renderer.sprite);

        animator.Controller = Controller(Clip("Hit", hit, false), Clip("Wave", wave, true));
        changer.ActivateAnimationByName("Hit");
        Assert.Equal(1, changed);
        Assert.Equal("Hit", animator.CurrentAnimation.Name);
        Assert.Same(hit[0], renderer.sprite);
        // Hit starts at frame 0: at 0.07 s it still shows frame 0, and at 0.14 s it moves to frame
        // 1.
        Frames(1, 0.07f);
        Assert.Same(hit[0], renderer.sprite);
        Frames(1, 0.07f);
        Assert.Same(hit[1], renderer.sprite);
        Assert.Equal(0, ended);
        // Hit does not loop, so it holds its last frame and AnimationEnd fires once.
        Frames(4, 0.07f);
        Assert.Same(hit[1], renderer.sprite);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void OffCameraAnimationsWaitButDyingSoldiersStillEnd()
    {
        MainCamera();
        Sprite[] dying = Sprites(3);
        SpriteAnimatorController controller = Controller(Clip("Dead", dying, false));
        // Show takes the clip by the hash of its name.
        int deadHash = Animator.StringToHash("Dead");

        GameObject far = Make("Far", typeof(SpriteRenderer), typeof(SpriteAnimator));
        far.transform.position = new Vector3(100f, 0f, 0f);
        far.SetActive(true);
        far.GetComponent<SpriteAnimator>().Controller = controller;

        DyingSoldier soldier = DyingSoldier.CreateNew(new GameObject("Bodies").transform);
        Vector2 endedAt = default;
        SpriteRenderer endedRenderer = null;
        soldier.Show(new Vector2(100f, -2f), controller, deadHash, false, Color.white, 0,
            (s, position, renderer) => { endedAt = position; endedRenderer = renderer; }, null);

        // 0.7 s is well past the 0.3 s clip: the far animator, off the main camera, never leaves
        // frame 0, while the dying soldier still finishes.
        Frames(10, 0.07f);
        Assert.Same(dying[0], far.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(new Vector2(100f, -2f), endedAt);
        Assert.Same(dying[2], endedRenderer.sprite);
        Assert.False(endedRenderer.gameObject.activeSelf);
    }
}
