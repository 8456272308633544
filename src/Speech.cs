/*
 * Serializable data for one line of dialog: speaker, text, a slow-typing flag and an optional head
 * sprite. HeadPosition values are used as the x coordinate at which DialogSystem.SetSprite places
 * the head.
 */
using System;
using UnityEngine;

[Serializable]
public class Speech {
  [SerializeField] string speaker;
  [TextArea] [SerializeField] string text;
  public bool showTextSlow;
  [Space]
  public Sprite headSprite;
  public HeadPosition headPosition;
  public bool flipX;

  public string Text {
    get {
      return text;
    }
  }
  public string Speaker {
    get {
      return speaker;
    }
  }

  public enum HeadPosition {
    Left = -450,
    Center = -5,
    Right = 450
  }
  public Speech(string ruSpeaker, string ruText, bool showTextSlow, Sprite headSprite, HeadPosition headPos, bool flipX) {
    speaker = ruSpeaker;
    text = ruText;
    this.showTextSlow = showTextSlow;
    this.headSprite = headSprite;
    this.headPosition = headPos;
    this.flipX = flipX;
  }
}
