/*
 * Editor-made asset holding one question's text and its answer strings, returned as stored.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewQuestion", menuName = "Managers/Question")]
public class Question : ScriptableObject {
  [SerializeField] string ruQuestion;
  [SerializeField] string[] ruAnswers;

  public string QuestionText {
    get {
      return ruQuestion;
    }
  }
  public string[] Answers {
    get {
      return ruAnswers;
    }
  }
}
