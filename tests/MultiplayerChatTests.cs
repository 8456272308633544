/*
 * Drives the multiplayer chat and the local server list through one host-mode process: an audio
 * manager, a chat with its phrase panel and pop-ups, a room manager with a room-player prefab, and
 * a server list with discovery are wired field by field, switched on together, then exercised by
 * starting the host, connecting a remote client, sending messages, disconnecting and searching for
 * servers. Add, Phrases and PhrasePanel build the UI pieces; Phrases and PhrasePanel are internal
 * because the rules tests reuse them. Fields are reached by their names as strings, so the
 * compiler does not catch a renamed field.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Multiplayer chat and the local server list, through the room manager, room players, ChatUI, its phrases
// and pop-ups, and LocalServersList, in host mode in one process.
public class MultiplayerChatTests : World
{
    /// <summary>
    /// Puts the component on its own new child of go, named after the component type unless a name
    /// is given, so one parent can carry several components of the same kind, each on a separate
    /// object.
    /// </summary>
    private static T Add<T>(GameObject go, string name = null) where T : Component
    {
        GameObject child = new GameObject(name ?? typeof(T).Name);
        child.transform.SetParent(go.transform);
        return child.AddComponent<T>();
    }

    internal static PhrasesContainer Phrases(params string[] texts)
    {
        PhrasesContainer container = ScriptableObject.CreateInstance<PhrasesContainer>();
        // With only BindingFlags.NonPublic, GetNestedType finds Container only while it stays
        // non-public; otherwise it returns null and the field lookups below fail.
        Type entry = typeof(PhrasesContainer).GetNestedType("Container", BindingFlags.NonPublic);
        // Array.CreateInstance yields an array whose element type is Container, so it can be
        // assigned to the phrases field; an object[] could not be.
        Array items = Array.CreateInstance(entry, texts.Length);
        for (int i = 0; i < texts.Length; i++)
        {
            object item = Activator.CreateInstance(entry);
            entry.GetField("defaultRuPhrase").SetValue(item, texts[i]);
            entry.GetField("key").SetValue(item, "");
            items.SetValue(item, i);
        }
        // The phrases keep the order of texts, so the first text given becomes the first phrase.
        Set(container, "phrases", items);
        return container;
    }

    /// <summary>The chat's phrase panel with its one phrase button, offering roomPhrases off a combat level.</summary>
    internal static Button PhrasePanel(ChatUI chat, PhrasesContainer roomPhrases)
    {
        // The one button made here is the prefabPhraseButton template; tests read its first child
        // Text to see which phrase set is on offer.
        PhrasesChatUI phrases = chat.GetComponent<PhrasesChatUI>();
        Button phraseButton = Add<Button>(chat.gameObject);
        // Added straight after the button, so this Text is the button's child 0, which the tests
        // read with GetChild(0).
        Add<Text>(phraseButton.gameObject);
        Set(phrases, "mainChat", chat);
        Set(phrases, "pharesUI", Add<RectTransform>(chat.gameObject, "phrases").gameObject);
        Set(phrases, "roomPhrases", roomPhrases);
        Set(phrases, "openButton", Add<Image>(chat.gameObject));
        Set(phrases, "buttonsParent", chat.transform);
        Set(phrases, "prefabPhraseButton", phraseButton);
        return phraseButton;
    }

    [Fact]
    public void MessagesReachTheChatWithTheSendersNameAndPopUpWhoLeavesIsForgottenAndServersAreListed()
    {
        GameObject audioGo = Make("audio", typeof(AudioSource), typeof(AudioManager));
        Set(audioGo.GetComponent<AudioManager>(), "manager", ScriptableObject.CreateInstance<AudioManagerSO>());
        Set(audioGo.GetComponent<AudioManager>(), "objectForAudioSources", audioGo);

        // ChatUI, PhrasesChatUI and MessageChatPopUp share one object because PhrasePanel and the
        // pop-up setup fetch them from the chat object with GetComponent.
        GameObject chatGo = Make("chat", typeof(ChatUI), typeof(PhrasesChatUI), typeof(MessageChatPopUp));
        ChatUI chat = chatGo.GetComponent<ChatUI>();
        GameObject canvas = new GameObject("canvas");
        canvas.transform.SetParent(chatGo.transform);
        Set(chat, "chatCanvasUI", canvas);
        Set(chat, "hideOnStart", true);
        Set(chat, "messageInput", Add<InputField>(chatGo));
        Text messages = Add<Text>(chatGo);
        Set(chat, "messagesText", messages);
        Set(chat, "messagesScroll", Add<ScrollRect>(chatGo));

        // Two phrases are offered; the tap below sends the first, so the expected message is that
        // first text.
        Button phraseButton = PhrasePanel(chat, Phrases("Привет!", "Удачи"));

        MessageChatPopUp popUps = chatGo.GetComponent<MessageChatPopUp>();
        // The pop-up template is a child of the chat with a fixed 300 by 40 size, and its own
        // transform fills its rectTransform field.
        PopUpMessage popUp = Add<RectTransform>(chatGo, "popUp").gameObject.AddComponent<PopUpMessage>();
        ((RectTransform)popUp.transform).sizeDelta = new Vector2(300f, 40f);
        Set(popUp, "rectTransform", popUp.transform);
        Set(popUp, "messageText", Add<Text>(popUp.gameObject));
        Set(popUps, "parent", chatGo.transform);
        Set(popUps, "prefab", popUp);

        GameObject roomPlayerPrefab = Make("room player", typeof(NWarsRoomPlayer));
        NWarsRoomManager room = Make("room", typeof(NWarsRoomManager)).GetComponent<NWarsRoomManager>();
        room.roomPlayerPrefab = roomPlayerPrefab.GetComponent<NWarsRoomPlayer>();

        GameObject listGo = Make("servers", typeof(StaticListUI), typeof(NWarsNetworkDiscovery), typeof(LocalServersList));
        StaticListUI list = listGo.GetComponent<StaticListUI>();
        RectTransform background = Add<RectTransform>(listGo, "background");
        background.sizeDelta = new Vector2(400f, 300f);
        Button item = Add<Button>(background.gameObject, "item");
        item.gameObject.AddComponent<RectTransform>();
        Add<Text>(item.gameObject);
        Set(list, "item", item.gameObject);
        // Three slots, so slot 1 exists and the last assertion can check that it stays inactive.
        Set(list, "itemsInList", 3);
        Set(list, "listBackground", background);
        NWarsNetworkDiscovery discovery = listGo.GetComponent<NWarsNetworkDiscovery>();
        Set(listGo.GetComponent<LocalServersList>(), "networkDiscovery", discovery);
        Set(listGo.GetComponent<LocalServersList>(), "serversList", list);

        // Everything is switched on only after every field is set, so start-up code sees the full
        // setup; one frame then runs it.
        foreach (GameObject go in new[] { audioGo, chatGo, room.gameObject, listGo })
            go.SetActive(true);
        Frames(1);

        room.StartHost();
        // roomSlots[0] is the host's own room player; ConnectRemoteClient adds a second connection
        // whose identity carries the guest's room player.
        NWarsRoomPlayer host = (NWarsRoomPlayer)room.roomSlots[0];
        NetworkConnectionToClient guestConnection = room.ConnectRemoteClient();
        NWarsRoomPlayer guest = guestConnection.identity.GetComponent<NWarsRoomPlayer>();
        // The guest's own client, on its start, sends its name and skin as the host's did.
        guest.CmdSetPlayerInfo(SystemInfo.deviceName, LevelData.Instance.GetSkinDataOfTeam(guest.InTeam1));

        // The quick phrase fills the input; sending it shows it with the sender's name, and the closed chat pops it up.
        phraseButton.onClick.Invoke();
        // Sends what the phrase tap put into the input field, under the host's name.
        chat.SendChatMessage();
        // The message ends in a thin space (U+2009); the expected text ends in "Bonjour", so the
        // shown message has it trimmed.
        guest.CmdSendChatMessage("Bonjour\u2009");
        // Lines read "<name>: text" joined by Environment.NewLine; both show deviceName because
        // the guest was given that name above, the same as the host's.
        Assert.Equal("<" + SystemInfo.deviceName + ">: Привет!" + Environment.NewLine + "<" + SystemInfo.deviceName + ">: Bonjour", messages.text);
        // usedMessages holds the pop-ups on screen: one per message, two here.
        Assert.Equal(2, Get<System.Collections.IList>(popUps, "usedMessages").Count);
        Assert.Same(guest, NWarsRoomPlayer.GetPlayerByTeam(false));

        // The guest leaves: the chat no longer listens to him. The host's own player leaves: its chat is cleared.
        guestConnection.Disconnect();
        // Disconnecting drops the guest from playersToListen at once, with no frame run in
        // between.
        Assert.DoesNotContain(guest, Get<List<NWarsRoomPlayer>>(chat, "playersToListen"));
        room.StopHost();
        Assert.Equal("", messages.text);

        // The host announces itself; the client's search lists it in the first slot, and a second search once only.
        discovery.AdvertiseServer();
        // Advertising and searching happen in the same process, and one frame lets the answer
        // arrive; the host's deviceName fills slot 0.
        discovery.StartDiscovery();
        Frames(1);
        Assert.Equal(SystemInfo.deviceName, list.Items[0].transform.GetChild(0).GetComponent<Text>().text);
        // A second search hears the same server again; slot 1 staying inactive shows a repeated
        // answer is not listed twice.
        discovery.StartDiscovery();
        Frames(1);
        Assert.False(list.Items[1].activeSelf);
    }
}
