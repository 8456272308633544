/*
 * Shows a panel of preset phrase buttons, and clicking one copies its phrase into the chat input
 * through ChatUI.SetInputText. The phrase set depends on the scene. Each time ChatUI reports a
 * level change, the buttons are resized to the set's count by destroying extras and cloning the
 * first button, then relabelled. Closing the chat also hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PhrasesChatUI : MonoBehaviour
{
    //Chat
    [SerializeField]
    private ChatUI mainChat;

    //Главное меню UI
    [Space]
    [SerializeField]
    private bool hideOnStart;

    [SerializeField]
    private GameObject pharesUI;

    //Фразы
    [Space]
    [SerializeField]
    private PhrasesContainer levelPhrasesFr;

    [SerializeField]
    private PhrasesContainer levelPhrasesRu;

    [SerializeField]
    private PhrasesContainer roomPhrases;

    //Цвета
    [Space]
    [SerializeField]
    private Color pressedColor = Color.grey;

    //Кнопка открытия
    [Space]
    [SerializeField]
    private Image openButton;

    //Префабы и прочее
    [Space]
    [SerializeField]
    private Transform buttonsParent;

    [SerializeField]
    private Button prefabPhraseButton;

    //Privates
    private bool initialized;

    private List<Button> allButtons = new List<Button>(32);
    private PhrasesContainer currentPhrases;
    private bool isTeam1;

    private void Start()
    {
        // Only the panel tied to the ChatUI singleton sets itself up here; any other stays idle
        // unless Initialize is called.
        if (mainChat == ChatUI.Instance)
        {
            Initialize();
        }
    }

    public void Initialize()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;

        //Лисенер
        mainChat.LevelChanged += OnLevelLoaded;
        mainChat.Closed += OnChatClosed;

        // The prefab button is used in place as button 0, so clones start at index 1.
        SubscribeButtonToEvent(prefabPhraseButton, 0);
        allButtons.Add(prefabPhraseButton);

        UpdateContainerAndButtons();
        SetVisible(!hideOnStart);
    }

    public void OpenClose()
    {
        hideOnStart = false;
        AudioManager.instance.PlayMenuClick();

        SetVisible(!pharesUI.activeSelf);
    }

    public void SetVisible(bool value)
    {
        //Меняем и цвет
        pharesUI.SetActive(value);
        // The open button shows pressedColor while the panel is open and white otherwise.
        openButton.color = value ? pressedColor : CachedColors.white;
    }

    //Приватные методы
    private void OnPhraseSelected(int index)
    {
        //Текст внутри кнопки
        string phrase = currentPhrases.GetPhrase(index);

        //Назначаем
        mainChat.SetInputText(phrase);
    }

    /// <summary>
    /// Adds clones for the indices from the current count up to phrases.Count, so 5 buttons and 7
    /// phrases add indices 5 and 6. The clone's runtime listeners are cleared before its own index
    /// is bound.
    /// </summary>
    private void CreateButtons(PhrasesContainer phrases)
    {
        int targetButtonsCount = phrases.Count;
        int currentButtonsCount = allButtons.Count;

        //Если нехватает - создаем
        for (int i = currentButtonsCount; i < targetButtonsCount; i++)
        {
            Button buttonCreated = Instantiate(prefabPhraseButton, buttonsParent);
            buttonCreated.onClick.RemoveAllListeners();
            SubscribeButtonToEvent(buttonCreated, i);

            allButtons.Add(buttonCreated);
        }
    }

    private void UpdateButtons(PhrasesContainer phrases)
    {
        //Перезаполняем кнопки
        for (int i = 0; i < allButtons.Count; i++)
        {
            // Expects each button's label Text at child 0, and relies on the earlier resize steps
            // having made the button count equal to the phrase count.
            allButtons[i].transform.GetChild(0).GetComponent<Text>().text = phrases.GetPhrase(i);
        }
    }

    /// <summary>
    /// Example: 5 buttons and 3 phrases destroy index 4 and then index 3.
    /// </summary>
    private void RemoveUselesButtons(int newButtonsCount)
    {
        //Удаляем лишние
        for (int i = allButtons.Count - 1; i >= newButtonsCount; i--)
        {
            Button button = allButtons[i];
            button.onClick.RemoveAllListeners();
            Destroy(button.gameObject);
            allButtons.RemoveAt(i);
        }
    }

    private void OnLevelLoaded()
    {
        UpdateContainerAndButtons();
    }

    private void UpdateContainerAndButtons()
    {
        //Ищем наличие уровня и ориентируемся на это, положение
        bool isCombatLevel = FindObjectOfType<LevelSettings>() != null;

        Debug.Log("Is Combat Level: " + isCombatLevel);

        // A LevelSettings object in the scene marks a combat level. There the team flag from
        // AllSquadsController picks levelPhrasesFr for team 1 and levelPhrasesRu otherwise; other
        // scenes use roomPhrases.
        if (!isCombatLevel)
        {
            //Обычным игрокам стандартные фразы
            currentPhrases = roomPhrases;
        }
        else
        {
            //Боевым кастомные
            isTeam1 = AllSquadsController.instance.CurrentTeamIs1;
            currentPhrases = isTeam1 ? levelPhrasesFr : levelPhrasesRu;
        }

        // The buttons are trimmed and grown first, so the relabel loop only sees indices that the
        // phrase set has.
        RemoveUselesButtons(currentPhrases.Count);
        CreateButtons(currentPhrases);
        UpdateButtons(currentPhrases);
    }

    //Помощник
    private void SubscribeButtonToEvent(Button button, int index)
    {
        // The index is a method parameter, so each lambda keeps its own value. Capturing the
        // for-loop variable directly would give every button the loop's final value.
        button.onClick.AddListener(() => OnPhraseSelected(index));
    }

    private void OnChatClosed()
    {
        SetVisible(false);
    }

    private void OnDestroy()
    {
        mainChat.LevelChanged -= OnLevelLoaded;
        mainChat.Closed -= OnChatClosed;
    }
}
