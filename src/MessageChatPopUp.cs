/*
 * Stacks chat pop-ups for messages that arrive while the chat is closed, fed by ChatUI's
 * MessageOccuredInBackground event. A fixed pool of maxMessagesCount PopUpMessage objects, the
 * scene prefab plus clones, moves between freeMessages and usedMessages. ShowPopUpMessage takes an
 * object from the pool, and PopUpEneded puts it back. Update moves every used message toward its
 * target each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageChatPopUp : MonoBehaviour
{
    //Сетап
    [SerializeField]
    private int maxMessagesCount = 8;

    [SerializeField]
    private float moveTime = 0.5f;

    [Space]
    [SerializeField]
    private float waitTime = 5f;

    [SerializeField]
    private float fadeTime = 1f;

    //Объекты
    [Space]
    [SerializeField]
    private Transform parent;

    [SerializeField]
    private PopUpMessage prefab;

    //Privates
    private float height;

    private Vector2 hidedPosition;

    private List<PopUpMessage> usedMessages = new List<PopUpMessage>(16);
    private List<PopUpMessage> freeMessages = new List<PopUpMessage>(16);

    //Chat
    private ChatUI chat;

    private void Start()
    {
        // The row height comes from the prefab, and the hidden spot is one row below zero.
        height = prefab.Height;
        hidedPosition.y = -height;

        //Создаем все
        freeMessages.Add(prefab);

        HidePopUp(prefab);
        prefab.Initialize(this);

        // The prefab itself is part of the pool, so maxMessagesCount 8 means 7 clones.
        CreatePopUpMessages(maxMessagesCount - 1);

        //Events
        chat = ChatUI.Instance;
        chat.MessageOccuredInBackground += OnMessageOccured;
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;

        // Walks backwards so that, if an entry leaves usedMessages during the pass, the next one
        // is not skipped.
        for (int i = usedMessages.Count - 1; i >= 0; i--)
        {
            usedMessages[i].UpdatePosition(deltaTime);
        }
    }

    public void ShowPopUpMessage(string message, bool byTeam1)
    {
        PopUpMessage nextMessage;

        //Если есть свободные - берем
        if (freeMessages.Count > 0)
        {
            int popUpIndex = freeMessages.Count - 1;
            nextMessage = freeMessages[popUpIndex];
            freeMessages.RemoveAt(popUpIndex);
        }
        else
        {
            //Иначе берем заюзанное окошко и скрываем его
            nextMessage = usedMessages[0];
            usedMessages.RemoveAt(0);
            HidePopUp(nextMessage);
        }

        //Смещаем все заюзанные вверх
        int countNeededToSetup = usedMessages.Count;

        // Each shown message moves up one row: with height 40, one aimed at 0 goes to 40 and one
        // at 40 goes to 80.
        for (int i = 0; i < countNeededToSetup; i++)
        {
            PopUpMessage popUp = usedMessages[i];
            Vector2 targetPosition = popUp.TargetPosition;
            targetPosition.y += height;
            popUp.SetTargetPosition(targetPosition, moveTime);
        }

        //Выставляем стартовую позицию от текста и движемся в ноль
        nextMessage.SetPosition(byTeam1 ? TextAlignment.Left : TextAlignment.Right);
        nextMessage.SetTargetPosition(Vector2.zero, moveTime);
        nextMessage.SetFadeTime(waitTime, fadeTime);
        nextMessage.SetActive(true);
        nextMessage.SetMessage(message);

        //Добавляем в заюзанные
        usedMessages.Add(nextMessage);
    }

    /// <summary>
    /// Returns a message to the free pool and hides it, ready for reuse.
    /// </summary>
    public void PopUpEneded(PopUpMessage popUpMessage)
    {
        //Перемещаем окно из заюзанных в свободные
        usedMessages.Remove(popUpMessage);
        freeMessages.Add(popUpMessage);
        HidePopUp(popUpMessage);
    }

    //Методы
    private void CreatePopUpMessages(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PopUpMessage messageCreated = Instantiate(prefab, parent);
            messageCreated.Initialize(this);
            freeMessages.Add(messageCreated);
            HidePopUp(messageCreated);
        }
    }

    private void HidePopUp(PopUpMessage popUpMessage)
    {
        popUpMessage.TeleportTo(hidedPosition);
        popUpMessage.SetActive(false);
    }

    private void OnMessageOccured(string playerName, string message, bool byTeam1)
    {
        ShowPopUpMessage(message, byTeam1);
    }

    private void OnDestroy()
    {
        chat.MessageOccuredInBackground -= OnMessageOccured;
    }
}
