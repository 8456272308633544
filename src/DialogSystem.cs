/*
 * Shows dialogs (ordered lists of speeches) and single speeches on a UI panel, typing each line
 * out letter by letter while the game is paused through Time.timeScale. StartDialog and ShowSpeech
 * start at once, or queue the item when something is already showing. OnClick moves things along.
 * When a dialog or speech ends, it restores the saved time scale and invokes OnDialogEnd. It then
 * starts the next queued dialog, or failing that the next speech, or otherwise hides the panel.
 * Coroutines wait in real time, so they keep running during the pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogSystem : MonoBehaviour {
  public static DialogSystem instance;
  [SerializeField] GameObject skipButton;
  [SerializeField] Text mainText;
  [SerializeField] Text speaker;
  [SerializeField] Image head;
  [SerializeField] RectTransform headRect;
  const string textOffset = "  ";

  /// <summary>
  /// Queues are first in, first out, and queued dialogs always start before queued speeches.
  /// </summary>
  [SerializeField] List<Dialog> dialogs = new List<Dialog>();
  [SerializeField] List<Speech> speeches = new List<Speech>();

  int currentSpeech;
  bool inDialog;
  bool inSpeech;
  bool oneFrameInDialog;
  float lastEndTime;
  bool printing;
  float printingTime;
  bool waiting;
  /// <summary>
  /// Time scale saved before pausing, so that ending a dialog or speech restores it.
  /// </summary>
  float lastTimeScale = 1f;

  Coroutine printingRoutine;

  Dialog curDialog;
  Speech curSpeech;

  public UnityEvent OnDialogEnd = new UnityEvent();

  /// <summary>
  /// Ends everything at once; deactivating the panel in HideDialogSystem also stops any running
  /// typing or waiting coroutine.
  /// </summary>
  public void SkipDialog() {
    printing = false;
    waiting = false;

    inDialog = false;
    inSpeech = false;

    OnDialogEnd.Invoke();

    lastEndTime = Time.timeSinceLevelLoad;
    Time.timeScale = lastTimeScale;
    HideDialogSystem();
  }
  /// <summary>
  /// Stays true after the panel closes until at least 0.1 s of level time has passed since
  /// lastEndTime and no dialog, speech or QuestionSystem question is active. Only then is the latch
  /// cleared. Example: ended at 5.00, a query at 5.05 gives true and one at 5.12 gives false.
  /// </summary>
  public bool InDialog {
    get {
      if (oneFrameInDialog) {
        if (!inDialog && !inSpeech && Mathf.Abs(Time.timeSinceLevelLoad - lastEndTime) >= 0.1f && !InQuestion) {
          oneFrameInDialog = false;
          return false;
        }
        return true;
      } else {
        return inDialog || inSpeech || oneFrameInDialog || InQuestion;
      }
    }
  }

  /// <summary>
  /// Keeps the first instance as the singleton and destroys any later one; either way the panel
  /// starts hidden.
  /// </summary>
  public void Initialize() {
    if (instance == null) {
      instance = this;
    } else {
      Destroy(gameObject);
    }
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Sizes the head image at 12 times the sprite's pixel rect, so 20×24 becomes 240×288. It places
  /// the image at the HeadPosition value on x and 415 on y. A null sprite just hides the image.
  /// </summary>
  void SetSprite(Sprite newSpr
    , Speech.HeadPosition headpos
    , bool faceLeft) {
    head.sprite = newSpr;
    if (newSpr != null) {
      head.enabled = true;
      Rect r = newSpr.rect;
      headRect.sizeDelta = new Vector2(r.width * 12, r.height * 12);
      headRect.anchoredPosition = new Vector2((int)headpos, 415);
      // With faceLeft true this is (0,1,0,0), a half turn about Y that mirrors the head.
      headRect.localRotation = new Quaternion(0, Convert.ToInt32(faceLeft), 0, 0);
    } else {
      head.enabled = false;
    }
  }

  public void StartDialog(Dialog dialog) {
    skipButton.SetActive(dialog.Skipable);
    if (dialog.speeches.Length == 0) {
      return;
    }

    // While anything is showing, the dialog is queued for OnClick to start later.
    if (inDialog || inSpeech) {
      dialogs.Add(dialog);
      return;
    }
    lastTimeScale = Time.timeScale;
    Time.timeScale = 0;

    curDialog = dialog;

    inDialog = true;
    oneFrameInDialog = true;
    currentSpeech = 0;

    ShowDialogSystem();
  }

  public void ShowSpeech(Speech speech, bool canSkip = false) {
    skipButton.SetActive(canSkip);
    if (inDialog || inSpeech) {
      speeches.Add(speech);
      return;
    }
    lastTimeScale = Time.timeScale;
    Time.timeScale = 0;

    curSpeech = speech;
    inSpeech = true;
    oneFrameInDialog = true;
    ShowSpeech();
  }
  void ShowSpeech() {
    head.enabled = false;
    head.sprite = null;
    mainText.text = string.Empty;
    speaker.text = string.Empty;

    if (!gameObject.activeInHierarchy) {
      gameObject.SetActive(true);
    }
    printingRoutine = StartCoroutine(PrintSpeech(curSpeech));
  }

  void ShowDialogSystem() {
    head.enabled = false;
    head.sprite = null;
    mainText.text = string.Empty;
    speaker.text = string.Empty;

    if (!gameObject.activeInHierarchy) {
      gameObject.SetActive(true);
    }
    printingRoutine = StartCoroutine(PrintSpeech(curDialog.speeches[currentSpeech]));
  }

  void HideDialogSystem() {
    GC.Collect();
    gameObject.SetActive(false);
  }

  bool InQuestion {
    get {
      return QuestionSystem.instance != null && QuestionSystem.instance.InQuestion;
    }
  }

  /// <summary>
  /// While typing, a click after at least 0.25 s of typing shows the whole line and starts
  /// WaitForNext. Otherwise a click cancels any pending auto-advance and moves on.
  /// </summary>
  public void OnClick() {
    if (printing) {
      // printingTime grows by one step per letter, so at 0.03 s per letter the ninth letter
      // reaches 0.27 s and clicks start to count.
      if (printingTime >= 0.25f) {
        StopCoroutine(printingRoutine);
        if (inDialog) {
          mainText.text = textOffset + curDialog.speeches[currentSpeech].Text;
        } else {
          mainText.text = textOffset + curSpeech.Text;
        }
        printing = false;
        printingRoutine = StartCoroutine(WaitForNext());
      }
    } else {
      if (waiting) {
        StopCoroutine(printingRoutine);
        waiting = false;
      }

      if (inDialog) {
        currentSpeech++;
        if (currentSpeech >= curDialog.speeches.Length) {
          OnDialogEnd.Invoke();
          // inDialog must be false before StartDialog runs below, or the queued dialog would be
          // put back into the queue instead of starting.
          inDialog = false;
          lastEndTime = Time.timeSinceLevelLoad;
          Time.timeScale = lastTimeScale;

          if (dialogs.Count > 0) {
            StartDialog(dialogs[0]);
            dialogs.RemoveAt(0);
          } else if (speeches.Count > 0) {
            ShowSpeech(speeches[0], false);
            speeches.RemoveAt(0);
          } else {
            HideDialogSystem();
          }
          return;
        }

        printingRoutine = StartCoroutine(PrintSpeech(curDialog.speeches[currentSpeech]));
      } else if (inSpeech) {
        OnDialogEnd.Invoke();
        inSpeech = false;
        lastEndTime = Time.timeSinceLevelLoad;
        Time.timeScale = lastTimeScale;
        if (dialogs.Count > 0) {
          StartDialog(dialogs[0]);
          dialogs.RemoveAt(0);
        } else if (speeches.Count > 0) {
          ShowSpeech(speeches[0], false);
          speeches.RemoveAt(0);
        } else {
          HideDialogSystem();
        }
      }
    }
  }
  /// <summary>
  /// Sets the head and speaker label (a single space when Speaker is null or empty), then adds one
  /// letter per 0.03 s of real time, or per 0.1 s when showTextSlow is set.
  /// </summary>
  IEnumerator PrintSpeech(Speech speech) {
    SetSprite(speech.headSprite, speech.headPosition, speech.flipX);
    printing = true;
    printingTime = 0;
    mainText.text = string.Empty;
    speaker.text = textOffset + speech.Speaker + ":";
    if (string.IsNullOrEmpty(speech.Speaker)) {
      speaker.text = " ";
    }

    float time = 0.03f;
    if (speech.showTextSlow) {
      time = 0.1f;
    }
    string text = speech.Text;
    if (time <= 0) {
      time = 0.03f;
    }
    StringBuilder sb = new StringBuilder(text.Length + 5);
    sb.Append(textOffset);

    WaitForSecondsRealtime waitForSecondsRealtime = new WaitForSecondsRealtime(time);
    int len = text.Length;
    for (int i = 0; i < len; i++) {
      sb.Append(text[i]);
      mainText.text = sb.ToString();
      // At these step lengths, below 0.5 s, the print sound plays on even indexes only, so a
      // five-letter line plays it three times.
      if ((time < 0.5f && i % 2 == 0) || time >= 0.5f) {
        AudioManager.instance.PlayPrintSound();
      }
      yield return waitForSecondsRealtime;
      printingTime += time;
    }
    printingTime = 1;
    printing = false;
    // Auto-advances after 60 s, or 120 s on a dialog's last line, only when another line or queued
    // item follows; otherwise it waits for a click.
    if ((inDialog && currentSpeech < curDialog.speeches.Length - 1) || (dialogs.Count > 0 || speeches.Count > 0)) {
      waiting = true;
      float wait = 60;
      if (inDialog && currentSpeech == curDialog.speeches.Length - 1) {
        wait = 120;
      }

      yield return new WaitForSecondsRealtime(wait);
      waiting = false;
      OnClick();
    }
  }

  IEnumerator WaitForNext() {
    waiting = true;
    float wait = 60;
    if (inDialog && currentSpeech == curDialog.speeches.Length - 1) {
      wait = 120;
    }

    yield return new WaitForSecondsRealtime(wait);
    waiting = false;
    OnClick();
  }

  /// <summary>
  /// Drops listeners added during the last level and resets lastEndTime to match the new level's
  /// clock.
  /// </summary>
  public void OnLevelLoaded() {
    OnDialogEnd.RemoveAllListeners();
    lastEndTime = 0;
  }
}
