using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The named sprite animations a SpriteAnimator can play. Animations are found by the
/// Animator.StringToHash of their name, or by their place in the list.
/// </summary>
[CreateAssetMenu(fileName = "New Sprite Animator Controller", menuName = "Sprite Animator Controller")]
public class SpriteAnimatorController : ScriptableObject
{
    [SerializeField] private SpriteAnimation[] animations = new SpriteAnimation[0];

    private Dictionary<int, SpriteAnimation> animationsByHash;

    public SpriteAnimation GetAnimation(int nameHash)
    {
        if (animationsByHash == null)
        {
            // Built on the first lookup, from the names, so it holds whatever the asset was loaded
            // with.
            animationsByHash = new Dictionary<int, SpriteAnimation>(animations.Length);
            for (int i = 0; i < animations.Length; i++)
            {
                animationsByHash[Animator.StringToHash(animations[i].Name)] = animations[i];
            }
        }
        return animationsByHash[nameHash];
    }

    public SpriteAnimation GetAnimationByIndex(int index)
    {
        return animations[index];
    }
}
