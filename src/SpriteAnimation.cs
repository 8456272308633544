/*
 * Serializable description of a frame-based sprite animation: its frames, a fixed or curve-driven
 * frame length, an optional per-frame tint, looping and a follow-up animation. The full
 * constructor derives the name hash, the next-animation hash and the per-frame color array from
 * the raw fields. UpdateValues calls that constructor with the current serialized values and
 * returns a copy with those derived fields rebuilt.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteAnimation
{
    public enum FrameRateType { Constant, Curved}

    [Space]
    public Texture texture;
    [SerializeField]
    private string name = string.Empty;    
    [Space]
    [SerializeField]
    private int nameHash;
    [SerializeField]
    private Sprite[] frames;
    [SerializeField]
    private FrameRateType frameLenghtType;
    [SerializeField]
    private float frameLenght = 0.1f;
    [SerializeField]
    private AnimationCurve frameLenghtCurve = AnimationCurve.Constant(0, 1, 1);
    [Space]
    [SerializeField]
    private bool changeSpriteColor;
    [SerializeField]
    private Gradient colorGradient = new();
    /// <summary>
    /// One color per frame, sampled from colorGradient. It is filled only when the full constructor
    /// runs with changeSpriteColor set.
    /// </summary>
    [SerializeField]
    private Color[] colorsGradient;
    [Space]
    [SerializeField]
    private bool loop = true;
    public bool reverse;
    [Space]
    [SerializeField]
    private bool hasAnimationOnEnd;
    [SerializeField]
    private string nextAnimationOnEnd = string.Empty;    
    [SerializeField]
    private int nextAnimationHash;

    public string Name => name;
    public int HashName => nameHash;
    public Sprite[] Frames => frames;
    public int FramesCount => frames.Length;
    /// <summary>
    /// FirstFrame and LastFrame index into frames, so they need at least one frame.
    /// </summary>
    public Sprite FirstFrame => frames[0];
    public Sprite LastFrame => frames[^1];
    public FrameRateType FrameLenghtType => frameLenghtType;
    public float FrameLenght => frameLenght;
    public AnimationCurve FrameLenghtCurve => frameLenghtCurve;
    public bool ChangeSpriteColor => changeSpriteColor;
    public Color[] ColorsGradient => colorsGradient;
    public bool Loop => loop;
    public bool HasAnimationOnEnd => hasAnimationOnEnd;
    public int NextAnimationHash => nextAnimationHash;
        

    /// <summary>
    /// Leaves every field at its initializer value.
    /// </summary>
    public SpriteAnimation()
    {        
    }

    public SpriteAnimation(string name, Sprite[] frames, FrameRateType frameLenghtType, float frameLenght, AnimationCurve frameLenghtCurve, bool changeSpriteColor, Gradient colorGradient, bool loop, bool hasAnimationOnEnd, string nextAnimationOnEnd)
    {
        this.name = name;
        nameHash = Animator.StringToHash(name);
        this.frames = frames;
        this.frameLenghtType = frameLenghtType;
        this.frameLenght = frameLenght;
        this.frameLenghtCurve = frameLenghtCurve;
        this.changeSpriteColor = changeSpriteColor;
        this.colorGradient = colorGradient;

        if (changeSpriteColor)
        {
            colorsGradient = new Color[frames.Length];
            
            for(int i = 0; i < colorsGradient.Length; i++)
            {
                // Samples i/Length, so the last frame never reaches the end of the gradient. Four
                // frames use 0, 0.25, 0.5 and 0.75.
                colorsGradient[i] = colorGradient.Evaluate(i / (float)colorsGradient.Length);
            }
        }

        this.loop = loop;
        this.hasAnimationOnEnd = hasAnimationOnEnd;
        this.nextAnimationOnEnd = nextAnimationOnEnd;

        // Without a follow-up animation, the hash keeps its default of 0.
        if(hasAnimationOnEnd)
        {
            nextAnimationHash = Animator.StringToHash(nextAnimationOnEnd);
        }
    }

    public SpriteAnimation UpdateValues()
    {
        return new SpriteAnimation(name, frames, frameLenghtType, frameLenght, frameLenghtCurve, changeSpriteColor, colorGradient, loop, hasAnimationOnEnd, nextAnimationOnEnd);
    }

    public void DEBUGSETVALUES(Sprite[] sprites)
    {
        frames = sprites;
    }
}
