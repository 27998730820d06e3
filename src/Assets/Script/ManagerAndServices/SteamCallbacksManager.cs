/*
 * Runs Steam lobby hosting and joining and ties it to Netcode. Creating a lobby makes it public
 * and joinable and starts the host, while entering someone else's lobby points the Facepunch
 * transport at the owner's Steam ID and starts a client. The current lobby is shared through
 * LobbySaver.instance and decides which menu is shown and whether the start button works. The
 * owner moves everyone to GamePlay through the networked scene manager, and leaving shuts
 * networking down and returns to MainMenu.
 */
using System;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SteamCallbacksManager : MonoBehaviour
{
	private FacepunchTransport transport;

	[SerializeField] private TextMeshProUGUI LobbyIDText;

	[SerializeField] private TMP_InputField LobbyIdInputField;
	[SerializeField] private GameObject MainMenu;
	[SerializeField] private GameObject InLobbyMenu;
	[SerializeField] private GameObject StartGameButton;

	private void Start()
	{
		// Restores the in-lobby menu when this scene opens while a lobby is already stored.
		ShowLobbyID();
	}

	private void OnEnable()
	{
		SteamMatchmaking.OnLobbyCreated += OnLobbyCreated;
		SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
		SteamFriends.OnGameLobbyJoinRequested += OnGameLobbyJoinRequested;
	}

	private void loaded(ulong clientId, string sceneName, LoadSceneMode loadSceneMode, AsyncOperation asyncOperation)
	{
		Debug.Log("Scene loading ");
	}

	private void OnDisable()
	{
		SteamMatchmaking.OnLobbyCreated -= OnLobbyCreated;
		SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
		SteamFriends.OnGameLobbyJoinRequested -= OnGameLobbyJoinRequested;
		if (NetworkManager.Singleton == null || NetworkManager.Singleton.SceneManager == null) return;
		NetworkManager.Singleton.SceneManager.OnLoad -= loaded;
	}

	public async void CreateLobby()
	{
		// The argument is the lobby's maximum member count.
		var createLobbyOutput = await SteamMatchmaking.CreateLobbyAsync(5);

		LobbySaver.instance.CurrentLobby = createLobbyOutput;
	}

	public void JoinLobby(Lobby lobby, SteamId id)
	{
		lobby.Join();
	}

	public void LeaveLobby()
	{
		LobbySaver.instance.CurrentLobby?.Leave();
		// Cleared after leaving so ShowLobbyID treats the player as having no lobby.
		LobbySaver.instance.CurrentLobby = null;
		NetworkManager.Singleton.Shutdown();
		SceneManager.LoadScene("MainMenu");
	}


	private void ShowLobbyID()
	{
		LobbyIDText.text = LobbySaver.instance.CurrentLobby?.Id.ToString();

		if (LobbySaver.instance.CurrentLobby != null)
		{
			MainMenu.SetActive(false);
			InLobbyMenu.SetActive(true);


			// Compared with true because the null-conditional makes the result a nullable bool.
			if (LobbySaver.instance.CurrentLobby?.IsOwnedBy(SteamClient.SteamId) == true)
			{
				StartGameButton.GetComponent<Button>().interactable = true;
			}
		}
	}


	public void StartLobbyServer()
	{
		// should take me to GamePlay
		NetworkManager.Singleton.SceneManager.LoadScene("GamePlay", LoadSceneMode.Single);


		InLobbyMenu.SetActive(false);
	}

	public async void JoinLobbyWithId()
	{
		// Input that isn't a valid unsigned number is ignored without feedback.
		if (ulong.TryParse(LobbyIdInputField.text, out var lobbyId) == false) return;
		var lobbies = await SteamMatchmaking.LobbyList.RequestAsync();
		foreach (Lobby lobby in lobbies)
		{
			// Joins only when the ID appears in the fetched lobby list; otherwise nothing happens.
			if (lobby.Id == lobbyId)
			{
				await SteamMatchmaking.JoinLobbyAsync(lobbyId);
				return;
			}
		}
	}

	public void CopyToClipboard()
	{
		TextEditor te = new TextEditor();
		te.text = LobbyIDText.text;
		te.SelectAll();
		te.Copy();
	}

	private void OnGameLobbyJoinRequested(Lobby lobby, SteamId id)
	{
		JoinLobby(lobby, id);
	}

	private void OnLobbyEntered(Lobby lobby)
	{
		LobbySaver.instance.CurrentLobby = lobby;
		LobbySaver.instance.CurrentLobby?.Refresh();
		ShowLobbyID();
		// The owner already started as host in OnLobbyCreated, so only other members start a
		// client.
		if (lobby.Owner.Id == SteamClient.SteamId) return;
		transport = NetworkManager.Singleton.gameObject.GetComponent<FacepunchTransport>();
		transport.targetSteamId = lobby.Owner.Id;
		NetworkManager.Singleton.StartClient();
	}

	private void OnLobbyCreated(Result result, Lobby lobby)
	{
		// Stored before the result is checked, so it is kept even on failure.
		LobbySaver.instance.CurrentLobby = lobby;

		if (result != Result.OK)
		{
			Debug.LogError($"Lobby couldn't be created!, {result}", this);
			return;
		}

		lobby.SetPublic();
		lobby.SetData("name", "Random Cool Lobby");
		lobby.SetJoinable(true);
		NetworkManager.Singleton.StartHost();
	}
}
