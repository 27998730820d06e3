/*
 * Shows one player model per lobby member. On start (if LobbySaver holds a lobby) and whenever a
 * lobby is entered or a member joins or leaves, it clears the PlayersObjects children and
 * instantiates the player prefab at each member's slot.
 */
using Steamworks;
using Steamworks.Data;
using UnityEngine;

public class LobbyPlayersSpawners : MonoBehaviour
{
    [SerializeField] private GameObject playerPrefab;
    [SerializeField] private GameObject PlayersObjects;
    [SerializeField] private Transform[] PlayersPositions;

    void OnEnable()
    {
        SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberLeave += OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;
    }
    private void OnDisable()
    {
        SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberLeave -= OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyMemberJoined -= OnLobbyMemberJoined;
    }

    private void OnLobbyMemberJoined(Lobby lobby, Friend friend)
    {
        UpdateLobbyMembers(lobby);
    }

    private void OnLobbyMemberLeave(Lobby lobby, Friend friend)
    {
        UpdateLobbyMembers(lobby);
    }

    private void OnLobbyEntered(Lobby lobby)
    {
        UpdateLobbyMembers(lobby);
    }

    void Start()
    {
        if (!LobbySaver.instance.CurrentLobby.HasValue) return;
        UpdateLobbyMembers(LobbySaver.instance.CurrentLobby.Value);
    }

    private void UpdateLobbyMembers(Lobby lobby)
    {

        //destroy all children
        for (int i = 0;i < PlayersObjects.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed during the
            // loop and every child is removed.
            Destroy(PlayersObjects.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < lobby.MemberCount; i++)
        {
            // Member i uses PlayersPositions[i], so the array needs at least MemberCount entries;
            // for example, four members use slots 0 to 3.
            Instantiate(playerPrefab, PlayersPositions[i].position, transform.rotation, PlayersObjects.transform);

        }
    }
}
