/*
 * Shows Mirror network-discovery results in a fixed set of prebuilt list slots. Awake builds one
 * ServerItemUI per StaticListUI item, hides them all and subscribes to ServerFound, and OnDestroy
 * unsubscribes. Each found server fills the next free slot unless a slot already holds the same
 * server name. Responses that arrive after every slot is filled are dropped. ClearAllServers hides
 * every slot and restarts filling from the first.
 */
using Mirror.Discovery;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LocalServersList : MonoBehaviour
{
    [SerializeField] private NWarsNetworkDiscovery networkDiscovery;

    [SerializeField] private StaticListUI serversList;

    private void Awake()
    {
        InitializeServersItems();
        ClearAllServers();
		networkDiscovery.ServerFound += OnServerFound;
    }

    private void OnDestroy()
    {
        networkDiscovery.ServerFound -= OnServerFound;
    }

    public void ClearAllServers()
    {
        lastNewServerIndex = 0;
        foreach (var serverItem in serverItems)
        {
            serverItem.SetActive(false);
            serverItem.RemoveServerInfo();
        }
	}

    private void InitializeServersItems()
    {
        // Builds the list items first if needed, since the slot count and the slot objects both
        // come from them.
        if (!serversList.UiCreated)
            serversList.CreateUI();

        serverItems = new ServerItemUI[serversList.ItemsInList];

        for (int i = 0; i < serverItems.Length; i++)
        {
            var serverItem = new ServerItemUI(serversList.Items[i]);
            serverItems[i] = serverItem;
            // Passing i as an argument gives each click closure its own fixed index instead of the
            // loop variable.
            serverItem.AddListener(i, OnServerItemClicked);
        }
    }

    private void OnServerFound(ServerResponse response)
    {
        if (HasServerInList(response))
            return;

        // Once all slots are used, further servers are ignored until ClearAllServers resets the
        // index.
        if (lastNewServerIndex >= serverItems.Length)
            return;

        serverItems[lastNewServerIndex].SetServerInfo(response);
        lastNewServerIndex++;
    }

    private bool HasServerInList(ServerResponse response)
    {
        foreach (var serverItem in serverItems)
        {
            // Duplicates are detected by server name only.
            if (serverItem.Response.serverName == response.serverName)
                return true;
        }

        return false;
    }

    private void OnServerItemClicked(int index)
    {
        // A click only plays the menu sound.
        AudioManager.instance.PlayMenuClick();
    }

    [System.Serializable]
    private class ServerItemUI
    {
        public ServerResponse Response { get; private set; }
        private GameObject gameObject;
        private Button button;
        private Text text;

        public ServerItemUI(GameObject iteamGameObject)
        {
            gameObject = iteamGameObject;
            button = gameObject.GetComponent<Button>();
            // Expects a Button on the item itself and a Text on its first child.
            text = gameObject.transform.GetChild(0).GetComponent<Text>();
        }

        public void SetServerInfo(ServerResponse response)
        {
            gameObject.SetActive(true);
            Response = response;
            text.text = response.serverName;
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void RemoveServerInfo()
        {
            Response = default;
        }

        public void AddListener(int index, System.Action<int> call)
        {
            button.onClick.AddListener(() => { call(index); });
        }
    }

    /// <summary>
    /// Starts empty so that a clear or lookup made before Awake loops over zero slots.
    /// </summary>
    private ServerItemUI[] serverItems = new ServerItemUI[0];
    private int lastNewServerIndex;
}
