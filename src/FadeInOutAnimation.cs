/*
 * Drives a pooled sprite effect through four timed states, advanced by an external
 * Update(deltaTime) call. It waits startDelay, fades from clear to the given colour over
 * fadeInOutTime, holds for showTime, and fades back to clear. It then deactivates the object and
 * sets Completed. The constructor wraps an existing GameObject and hides it, and ShowAnimation
 * resets every state field and starts the sprite animation.
 */
using UnityEngine;

public class FadeInOutAnimation : IUpdateCompletable {
  static readonly Color fadedColor = Color.clear;

  Transform transform;
  GameObject gameObject;
  SpriteRenderer spriteRenderer;
  SpriteAnimator animator;

  public SpriteAnimatorController SpriteAnimatorController {
    get {
      return animator.Controller;
    }
  }

  /// <summary>
  /// In the code, FadeOut makes the sprite appear and FadeIn makes it vanish.
  /// </summary>
  public enum State {
    StartDelay, FadeOut, Show, FadeIn
  }
  State state;
  float t;
  float timePassed;
  float startDelay;
  float fadeInOutTime;
  float showTime;
  Color visibleColor;

  public bool Completed { get; private set; }
  public bool Executing { get; set; }

  public void ShowAnimation(Vector2 position, int sortingOrder, bool flipX, SpriteAnimatorController controller, float speed, float additionalCullingSize, float startDelay, float fadeInOutTime, float showTime, Color color, float scale = 1f) {
    transform.position = position;
    transform.localScale = new Vector3(scale, scale, scale);
    spriteRenderer.flipX = flipX;
    spriteRenderer.sortingOrder = sortingOrder;
    spriteRenderer.color = fadedColor;
    this.startDelay = startDelay;
    this.fadeInOutTime = fadeInOutTime;
    this.showTime = showTime;
    state = State.StartDelay;
    t = 0;
    timePassed = 0;
    visibleColor = color;
    animator.Controller = controller;
    animator.Speed = speed;
    animator.AdditionalCullingSize = additionalCullingSize;
    animator.PlayAnimationByIndex(0);
    Executing = true;
    Completed = false;
    gameObject.SetActive(true);
  }

  public void Update(float deltaTime) {
    if (state == State.StartDelay) {
      Delay(deltaTime);
    } else if (state == State.FadeOut) {
      FadeOut(deltaTime);
    } else if (state == State.Show) {
      WaitBeforeFade(deltaTime);
    } else {
      FadeIn(deltaTime);
    }
  }

  /// <summary>
  /// Cuts the effect short: the object is deactivated and marked Completed at once.
  /// </summary>
  public void EndAnimation() {
    state = State.FadeIn;
    t = 1;
    Completed = true;
    gameObject.SetActive(false);
  }

  void Delay(float deltaTime) {
    timePassed += deltaTime;
    if (timePassed >= startDelay) {
      timePassed = 0;
      state = State.FadeOut;
    }
  }

  void FadeIn(float deltaTime) {
    // t goes from 0 to 1 over fadeInOutTime, so 0.5 s at 0.1 s steps takes five updates.
    // Color.Lerp clamps t, so any overshoot holds the end colour.
    t += deltaTime / fadeInOutTime;
    spriteRenderer.color = Color.Lerp(visibleColor, fadedColor, t);
    if (t >= 1) {
      Completed = true;
      gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// timePassed was reset in Delay and FadeOut does not add to it, so this counts hold time only.
  /// </summary>
  void WaitBeforeFade(float deltaTime) {
    timePassed += deltaTime;
    if (timePassed >= showTime) {
      t = 0;
      state = State.FadeIn;
    }
  }

  void FadeOut(float deltaTime) {
    t += deltaTime / fadeInOutTime;
    spriteRenderer.color = Color.Lerp(fadedColor, visibleColor, t);
    if (t >= 1) {
      state = State.Show;
    }
  }

  public FadeInOutAnimation(GameObject gameObject) {
    this.gameObject = gameObject;
    transform = gameObject.GetComponent<Transform>();
    spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    animator = gameObject.GetComponent<SpriteAnimator>();
    this.gameObject.SetActive(false);
  }
}
