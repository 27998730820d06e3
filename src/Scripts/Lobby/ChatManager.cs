/*
 * Lobby chat panel driven by Steam callbacks: lobby creation, entry, member join and leave,
 * invites, join requests and chat messages each append a colored text line by cloning the message
 * prefab into the messages container. Handlers are subscribed in OnEnable and removed in
 * OnDisable, so the panel only reacts while enabled. Pressing Return toggles the input field, and
 * closing it with text sends that text to the lobby held by LobbySaver.
 */
using Steamworks;
using Steamworks.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChatManager : MonoBehaviour
{
    [SerializeField] private Scrollbar Scrollbar;
    [SerializeField] private GameObject _messagesContainer;
    [SerializeField] private TMP_InputField _messageInputField;
    [SerializeField] private Color32 _systemTextcolor;
    [SerializeField] private Color32 _playerTextcolor;
    [SerializeField] private GameObject _messagePrefab;

    void OnEnable()
    {
        SteamMatchmaking.OnLobbyCreated += OnLobbyCreated;
        SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;
        SteamMatchmaking.OnLobbyMemberLeave += OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyInvite += OnLobbyInvite;
        SteamMatchmaking.OnChatMessage += OnGameMessageReceived;
        SteamFriends.OnGameLobbyJoinRequested += OnGameLobbyJoinRequested;

    }
    private void OnDisable()
    {
        SteamMatchmaking.OnLobbyCreated -= OnLobbyCreated;
        SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberJoined -= OnLobbyMemberJoined;
        SteamMatchmaking.OnLobbyMemberLeave -= OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyInvite -= OnLobbyInvite;
        SteamMatchmaking.OnChatMessage -= OnGameMessageReceived;
        SteamFriends.OnGameLobbyJoinRequested -= OnGameLobbyJoinRequested;
    }
     void Start()
    {
        // Blanks the template's text, and the input field starts hidden until Return is first
        // pressed.
        _messagePrefab.GetComponent<TextMeshProUGUI>().text = "";
        _messageInputField.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only displays msg on this machine, as a new child line in the container tinted with the
    /// system color.
    /// </summary>
    private void SendSystemMessage(string msg)
    {
        GameObject g = Instantiate(_messagePrefab, _messagesContainer.transform);
        g.GetComponent<TextMeshProUGUI>().text = msg;
        g.GetComponent<TextMeshProUGUI>().color = _systemTextcolor;
    }
    /// <summary>
    /// Same as SendSystemMessage but prefixes the sender's Steam name, giving "name: msg", and uses
    /// the player color.
    /// </summary>
    private void SendPlayerMessage(string msg, Friend friend)
    {
        GameObject g = Instantiate(_messagePrefab, _messagesContainer.transform);
        g.GetComponent<TextMeshProUGUI>().text = friend.Name + ": " + msg;
        g.GetComponent<TextMeshProUGUI>().color = _playerTextcolor;

    }

    private void OnGameLobbyJoinRequested(Lobby lobby, SteamId id)
    {
        SendSystemMessage(" You are trying to connect to a lobby.");
    }

    private void OnGameMessageReceived(Lobby lobby, Friend friend, string msg)
    {
        SendPlayerMessage(msg, friend);
    }

    private void OnLobbyInvite(Friend friend, Lobby lobby)
    {
        SendSystemMessage(friend.Name + " invited you to their lobby  ");
    }

    private void OnLobbyMemberLeave(Lobby lobby, Friend friend)
    {
        SendSystemMessage(friend.Name + " Left the lobby");
    }

    private void OnLobbyMemberJoined(Lobby lobby, Friend friend)
    {
        SendSystemMessage(friend.Name + " joined the lobby");
    }

    private void OnLobbyEntered(Lobby lobby)
    {
        SendSystemMessage("You joined the lobby");
    }

    private void OnLobbyCreated(Result result, Lobby lobby)
    {
        // A failed creation shows nothing; only Result.OK posts the created message.
        if (result != Result.OK)
        {
            return;
        }


        SendSystemMessage("Lobby has been created");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            ToggleChatMessages();
        }
    }

    private void ToggleChatMessages()
    {
        Debug.Log("Enter pressed");
        // Open field: submit any non-empty text, then close. Closed field: open and focus it so
        // typing goes straight in.
        if (_messageInputField.gameObject.activeSelf)
        {
            if (!string.IsNullOrEmpty(_messageInputField.text))
            {
                // Without a saved lobby the text is dropped, yet it is still cleared and the field
                // closed.
                if (LobbySaver.instance.CurrentLobby.HasValue)
                    LobbySaver.instance.CurrentLobby.Value.SendChatString(_messageInputField.text);
                _messageInputField.text = "";
            }
            _messageInputField.gameObject.SetActive(false);
            // Clearing the selection drops keyboard focus from the now hidden field.
            EventSystem.current.SetSelectedGameObject(null);
        }
        else
        {
            _messageInputField.gameObject.SetActive(true);
            // Selecting the field gives it focus, so typing goes straight into it.
            EventSystem.current.SetSelectedGameObject(_messageInputField.gameObject);
        }
    }
}
