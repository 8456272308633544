using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Chat singleton kept across scenes. The first instance to wake wins.
/// </summary>
public class ChatUI : MonoBehaviour
{
    //Instance
    private static ChatUI instance;

    //UI
    [SerializeField]
    private GameObject chatCanvasUI;

    [SerializeField]
    private bool hideOnStart;

    [Space]
    [SerializeField]
    private InputField messageInput;

    [SerializeField]
    private Text messagesText;

    [SerializeField]
    private ScrollRect messagesScroll;

    //Player
    private bool appendSpace;

    //Privates
    private StringBuilder chatBuilder = new StringBuilder(1024);

    private StringBuilder messageBuilder = new StringBuilder(64);
    private bool firstMessageSended;

    private NWarsRoomPlayer senderPlayer;
    private List<NWarsRoomPlayer> playersToListen = new List<NWarsRoomPlayer>(4);

    //Opened getters
    public static ChatUI Instance
    {
        get { return instance; }
    }

    //Events
    public event Action Opened;

    public event Action Closed;

    public event Action LevelChanged;

    public event Action<string, string, bool> MessageOccuredInBackground;

    //Somethings
    public bool IsOpened
    {
        get { return chatCanvasUI.activeSelf; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(transform.root);
            SceneManager.sceneLoaded += OnLevelLoaded;
        }
    }

    private void Start()
    {
        //Опа, дубликат
        if (instance != this)
        {
            Destroy(chatCanvasUI);
            return;
        }

        //Настройки
        if (hideOnStart)
        {
            SetVisible(false);
        }
    }

    public void Open()
    {
        //Настройки
        hideOnStart = false;
        AudioManager.instance.PlayMenuClick();

        SetVisible(true);
    }

    public void Close()
    {
        AudioManager.instance.PlayMenuClick();
        SetVisible(false);
    }

    //Внешние изменения в input. Подсчет условий появится при нажатии кнопки
    public void SetInputText(string text)
    {
        messageInput.text = text;
    }

    public void SendChatMessage()
    {
        string message = messageInput.text;

        //Если пустой - выходим
        if (string.IsNullOrEmpty(message))
        {
            AudioManager.instance.PlayNoneClick();
            return;
        }

        AudioManager.instance.PlayMenuClick();

        //Почти костыль, но цикл переключает пробелы чтобы игрок 2-х раз не мог отправить одно и то же
        messageBuilder.Clear();
        messageBuilder.Append(message);
        //Thin Whitespace or Hair Whitespace
        messageBuilder.Append(appendSpace ? '\u2009' : '\u200A');

        //Переключаем для 2-х раз сообщения
        appendSpace = !appendSpace;

        if (senderPlayer == null)
        {
            Debug.LogError("Trying Send Chat Message, But Player Is NULL", this);
            return;
        }

        senderPlayer.CmdSendChatMessage(messageBuilder.ToString());
        messageInput.text = string.Empty;
    }

    public void SetSenderRoomPlayer(NWarsRoomPlayer newPlayer)
    {
        senderPlayer = newPlayer;
    }

    /// <summary>
    /// Duplicate players are ignored, so a player's handler is never added twice.
    /// </summary>
    public void AddPlayerToListen(NWarsRoomPlayer player)
    {
        //Уже есть
        if (playersToListen.Contains(player))
        {
            return;
        }

        //Поддержка
        player.PlayerLastMessageChanged += OnRoomPlayerMessageUpdated;
        player.Disconneced += OnPlayerDisconnected;

        //Добавка
        playersToListen.Add(player);
    }

    //Приватные методы
    private void OnLevelLoaded(Scene scene, LoadSceneMode loadMode)
    {
        // Hides the chat and raises LevelChanged before pruning players.
        SetVisible(false);

        LevelChanged?.Invoke();

        //На всякий случай, если есть удаленные игроки
        ClearEmptyPlayers();
    }

    private void OnPlayerSendedMessage(string playerName, string message, bool isTeam1)
    {
        //Скролим, если уже есть сообщения
        if (firstMessageSended)
        {
            chatBuilder.Append(Environment.NewLine);
        }

        firstMessageSended = true;

        chatBuilder.Append('<');
        chatBuilder.Append(playerName);
        chatBuilder.Append(">: ");
        chatBuilder.Append(message);
        // Drops the marker character that SendChatMessage appended, so every incoming message is
        // assumed to carry one.
        chatBuilder.Remove(chatBuilder.Length - 1, 1);

        // The whole log is rebuilt into the text on every message. The builder only shrinks in
        // ClearChat.
        messagesText.text = chatBuilder.ToString();
    }

    private void OnRoomPlayerMessageUpdated(NWarsRoomPlayer player, string message)
    {
        OnPlayerSendedMessage(player.Name, message, player.InTeam1);

        //Если не открыт - выводим событие
        if (!chatCanvasUI.activeSelf)
        {
            MessageOccuredInBackground?.Invoke(player.Name, message, player.InTeam1);
        }
    }

    //Interactions
    private void SetVisible(bool value)
    {
        chatCanvasUI.SetActive(value);

        //Хорошо бы вынести, но паблик ивент только из этого класса пускает
        if (value)
        {
            // 0 scrolls to the bottom, so opening shows the latest messages.
            messagesScroll.verticalNormalizedPosition = 0f;
            Opened?.Invoke();
        }
        else
        {
            Closed?.Invoke();
        }

        // While the chat is open, audio is flagged as background and camera movement is turned
        // off.
        AudioManager.instance.IsOnBackground = value;

        if (MoveCamera.instance != null)
        {
            MoveCamera.instance.CameraEnabled = !value;
        }
    }

    private void ClearChat()
    {
        messagesText.text = string.Empty;
        firstMessageSended = false;
        chatBuilder.Clear();
    }

    //Listeners
    private void OnPlayerDisconnected(bool isLocalPlayer, NWarsRoomPlayer player)
    {
        if (player != null)
        {
            //Убираем и отписываемся
            playersToListen.Remove(player);
            player.Disconneced -= OnPlayerDisconnected;
            player.PlayerLastMessageChanged -= OnRoomPlayerMessageUpdated;

            //Если локальный игрок - очищаем чат
            if (player == senderPlayer)
            {
                ClearChat();
                player = null;
            }
        }
    }

    //Check для удаленных игроков, во всех подписках
    private void ClearEmptyPlayers()
    {
        //Для игроков, кого слушаем
        for (int i = playersToListen.Count - 1; i >= 0; i--)
        {
            if (playersToListen[i] == null)
            {
                playersToListen.RemoveAt(i);
            }
        }

        //Если сендер удален
        if (senderPlayer == null)
        {
            //Передаейм null и очищаем чат
            senderPlayer = null;
            ClearChat();
        }
    }

    //Распутица
    private void OnDestroy()
    {
        //Erase handlers
        Opened = null;
        Closed = null;
        SceneManager.sceneLoaded -= OnLevelLoaded;
        MessageOccuredInBackground = null;

        //Удаляем у всех подписчиков оповещения
        foreach (NWarsRoomPlayer player in playersToListen)
        {
            //Обычно буквально несколько игроков
            if (player != null)
            {
                player.Disconneced -= OnPlayerDisconnected;
                player.PlayerLastMessageChanged -= OnRoomPlayerMessageUpdated;
            }
        }

        //Проверяем их, на случай левого хоста
        ClearEmptyPlayers();
    }
}
