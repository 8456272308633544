using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plays a named animation on the sibling SpriteAnimator at start and whenever asked, hashing the
/// name with Animator.StringToHash. animationChanged fires after every requested change, and at
/// start only when canInvokeOnStart is set. ActivateAnimationByName depends on Start having already
/// cached the animator.
/// </summary>
public class SpriteAnimatorAnimationChanger : MonoBehaviour
{
    [SerializeField] private string animationNameOnStart;
    [Space]
    [SerializeField] private bool canInvokeOnStart;
    [SerializeField] private UnityEvent animationChanged = new UnityEvent();

    private SpriteAnimator spriteAnimator;

    private void Start()
    {
        spriteAnimator = GetComponent<SpriteAnimator>();
        spriteAnimator.PlayAnimation(Animator.StringToHash(animationNameOnStart));

        if(canInvokeOnStart)
        {
            animationChanged.Invoke();
        }
    }

    public void ActivateAnimationByName(string animationName)
    {
        spriteAnimator.PlayAnimation(Animator.StringToHash(animationName));
        animationChanged.Invoke();
    }
}
