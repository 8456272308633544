/*
 * Singleton modal question panel. StartQuestrion saves and zeroes the time scale and fills one
 * answer slot per answer. Answered records the index, fires OnQuestionAnswered, locks the buttons
 * and highlights the choice. After one real-time second it hides the panel and restores the time
 * scale. DialogSystem reads InQuestion to count an open question as an open dialog.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QuestionSystem : MonoBehaviour {
  public static QuestionSystem instance;
  [SerializeField] Text questionText;
  [SerializeField] RectTransform backgroundRect;
  [SerializeField] GameObject[] answers;
  Text[] answersText;
  Image[] answersBackground;
  Button[] answersButton;

  Color standartBg;

  [Space]
  [SerializeField] Color highlightedBg;

  [Space]
  [SerializeField] bool inQuestion;
  public bool InQuestion {
    get {
      return inQuestion;
    }
  }

  Question currentQuestion;

  int lastAnswerIndex = -1;
  public int LastAnsweIndex {
    get {
      return lastAnswerIndex;
    }
  }

  float lastTimeScale;
  int answersCount;

  /// <summary>
  /// Caches each slot's child Text, Image and Button. The first slot's colour becomes the normal
  /// background, so answers needs at least one entry.
  /// </summary>
  void Awake() {
    if (instance == null) {
      instance = this;
      answersText = new Text[answers.Length];
      answersBackground = new Image[answers.Length];
      answersButton = new Button[answers.Length];
      for (int i = 0; i < answers.Length; i++) {
        answersText[i] = answers[i].transform.GetChild(0).GetComponent<Text>();
        answersBackground[i] = answers[i].GetComponent<Image>();
        answersButton[i] = answers[i].GetComponent<Button>();
      }
      standartBg = answersBackground[0].color;
    } else {
      Destroy(gameObject);
    }
    gameObject.SetActive(false);
  }

  /// <summary>
  /// A question with no answers is ignored and nothing is paused.
  /// </summary>
  public void StartQuestrion(Question question) {
    if (question.Answers.Length == 0) {
      return;
    }

    lastTimeScale = Time.timeScale;
    currentQuestion = question;
    Time.timeScale = 0;
    inQuestion = true;

    ShowQuestionSystem();
  }

  void ShowQuestionSystem() {
    questionText.text = currentQuestion.QuestionText;
    answersCount = currentQuestion.Answers.Length;
    // Answers beyond the number of slots are not shown.
    for (int i = 0; i < answers.Length; i++) {
      if (i < answersCount) {
        answers[i].SetActive(true);
        answersText[i].text = currentQuestion.Answers[i];
        answersBackground[i].color = standartBg;
        answersButton[i].interactable = true;
      } else {
        answers[i].SetActive(false);
      }
    }

    if (!gameObject.activeInHierarchy) {
      gameObject.SetActive(true);
    }
    // Panel height grows with the answers: 125 + 110 per answer + 15 between answers + 30, so
    // three answers give 515.
    backgroundRect.sizeDelta = new Vector2(backgroundRect.sizeDelta.x, 125 + answersCount * 110 + 15 * (answersCount - 1) + 30);
  }

  void HideQuestionSystem() {
    GC.Collect();
    Time.timeScale = lastTimeScale;
    inQuestion = false;
    gameObject.SetActive(false);
  }

  public void OnLevelLoaded() {
    lastAnswerIndex = -1;
    currentQuestion = null;
    OnQuestionAnswered.RemoveAllListeners();
  }

  public UnityIntEvent OnQuestionAnswered = new UnityIntEvent();

  public void Answered(int answerIndex) {
    lastAnswerIndex = answerIndex;
    OnQuestionAnswered.Invoke(answerIndex);
    for (int i = 0; i < answersCount; i++) {
      answersButton[i].interactable = false;
    }

    HighLightAnswer(answerIndex);
    StartCoroutine(DelayHideQuestionSystem());
  }

  /// <summary>
  /// Waits in real time because the time scale is still 0 here.
  /// </summary>
  IEnumerator DelayHideQuestionSystem() {
    yield return new WaitForSecondsRealtime(1.0f);
    HideQuestionSystem();
  }

  void HighLightAnswer(int answerIndex) {
    answersBackground[answerIndex].color = highlightedBg;
  }
}
