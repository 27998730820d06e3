// The start: plays the engine's part. Builds the scenes and prefabs in code as the editor would have saved them,
// loads Boot, then reads one command a line and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

const float FrameTime = 0.02f;
var users = new Dictionary<string, SteamId>();
// The first argument names the local Steam user, and the OS account name is used when none is
// given; the tests pass ME here.
SteamClient.Init(args.Length > 0 ? args[0] : Environment.UserName);
// The player prefab is built once, before any scene, so that Boot can hand the same object to the
// scene loader.
var player = Player();
// Build indices follow the order of adding: Boot is 0, the index LoadScene loads first.
SceneManager.buildList.Add(("Boot", () => Boot(player)));
SceneManager.buildList.Add(("MainMenu", MainMenu));
SceneManager.buildList.Add(("GamePlay", GamePlay));
SceneManager.LoadScene(0);
// 0.1 seconds is 5 frames, so Boot has run a few frames before the first screen is printed.
Play(0.1f);
Print();
// The loop ends when input runs out (ReadLine gives null) or after quit.
for (string line; (line = Console.ReadLine()) != null;)
{
	// Only the first space splits, so "type hi there" gives the command "type" and the text "hi
	// there".
	var words = line.Split(' ', 2);
	// quit skips Do and runs no frame; the screen is printed once more, then the loop returns.
	if (words[0] == "quit") Engine.Quit();
	else Do(words[0], words.Length > 1 ? words[1] : "");
	Print();
	if (words[0] == "quit") return;
}

void Do(string command, string text)
{
	// For friend- commands words[0] is the user name and words[^1] is the rest, such as the
	// message of friend-say; with no space in the text, words[^1] is the name itself.
	var words = text.Split(' ', 2);
	// Only friend- commands look up or create a user; the others keep the default SteamId.
	var user = command.StartsWith("friend-") ? User(words[0]) : default;
	// friend-join looks for the lobby the local user is in, since the friend enters that one; the
	// other friend- commands look for the named friend's lobby.
	var lobby = LobbyOf(command == "friend-join" ? SteamClient.SteamId : user);
	switch (command)
	{
		// A button's name is its command with the first letter raised: "create" clicks "Create".
		case "create": case "copy": case "leave": case "start": case "menu": case "back":
			Click(char.ToUpper(command[0]) + command.Substring(1));
			break;
		case "join":
			// The lobby id is written into the field before the click, and only if the field
			// exists in the current scene.
			if (Find<TMP_InputField>("LobbyIdInput") is { } field) field.text = text;
			Click("Join");
			break;
		case "enter":
			// Queued input is read during the next frame, which the Play at the end of Do runs.
			Input.keysDown.Add(KeyCode.Return);
			break;
		case "type":
			// The text replaces the whole content of the selected field; nothing happens when the
			// selection is not an input field.
			if (EventSystem.current.currentSelectedGameObject?.GetComponent<TMP_InputField>() is { } focused) focused.text = text;
			break;
		case "move": case "wait":
			// The last number is the duration: "move 1 0 1" sets Horizontal 1 and Vertical 0 for 1
			// second (50 frames), and "wait 4" plays 200 frames.
			var numbers = text.Split(' ').Select(float.Parse).ToArray();
			if (command == "move") (Input.axes["Horizontal"], Input.axes["Vertical"]) = (numbers[0], numbers[1]);
			Play(numbers[^1]);
			// The axes are cleared so movement does not carry over, and the return skips Do's
			// extra frame.
			Input.axes.Clear();
			return;
		case "shoot":
			Input.mouseButtonsDown.Add(1);
			break;
		case "friend-host":
			// The lobby holds at most 5 members; Print reports the public and joinable flags set
			// here.
			var hosted = SteamMatchmaking.CreateLobby(user, 5);
			hosted.SetPublic();
			hosted.SetJoinable(true);
			Console.WriteLine($"{words[0]} hosts lobby {hosted.Id}");
			break;
		// With no lobby found, the when-guard fails, no case matches, and the command only
		// advances one frame.
		case "friend-join" when lobby != null:
			SteamMatchmaking.Enter(user, lobby.Value);
			break;
		case "friend-leave" when lobby != null:
			SteamMatchmaking.Leave(user, lobby.Value);
			break;
		case "friend-say" when lobby != null:
			SteamMatchmaking.Say(user, lobby.Value, words[^1]);
			break;
		case "friend-invite" when lobby != null:
			SteamMatchmaking.Invite(user, lobby.Value);
			break;
		case "accept":
			SteamFriends.AcceptInvite();
			break;
	}
	// One frame after each command lets clicks and queued keys take effect before the screen is
	// printed.
	Play(FrameTime);
}

void Play(float seconds)
{
	// The frame count is seconds / FrameTime rounded, but at least 1: 0.1 gives 5, 4.8 gives 240,
	// and 0 gives 1.
	for (int frame = 0; frame < Math.Max(1, Math.Round(seconds / FrameTime)); frame++) Engine.Frame(FrameTime);
}

// A name's first use registers a new Steam user; later uses reuse the stored id.
SteamId User(string name) => users.TryGetValue(name, out var id) ? id : users[name] = SteamClient.AddUser(name);

// Gives the first lobby listing the user as a member, or null if there is none.
Lobby? LobbyOf(SteamId user) =>
	SteamMatchmaking.lobbies.Where(l => l.Value.Members.Contains(user)).Select(l => (Lobby?)new Lobby(l.Key)).FirstOrDefault();

// Matches on the game object's name and returns null when no component matches.
T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name);

void Click(string name)
{
	// Missing or non-interactable buttons are ignored, as a real click on a disabled button would
	// be.
	if (Find<Button>(name) is { interactable: true } button) button.onClick();
}

void Print()
{
	var network = NetworkManager.Singleton;
	// Host is checked first; for a client, the transport's target Steam id is shown.
	var mode = network.IsHost ? "host" : network.IsClient ? "client of " + network.GetComponent<FacepunchTransport>().targetSteamId : "off";
	Console.WriteLine($"== {SceneManager.GetActiveScene().name}; network {mode}; clipboard {GUIUtility.systemCopyBuffer}");
	foreach (var (id, lobby) in SteamMatchmaking.lobbies)
	{
		var members = string.Join(" ", lobby.Members.Select(m => SteamClient.users[m]));
		Console.WriteLine($"lobby {id}: owner {SteamClient.users[lobby.Owner]}, members {members} of {lobby.MaxMembers}, public {lobby.Public}, joinable {lobby.Joinable}, name {lobby.Data.GetValueOrDefault("name")}");
	}
	// Only root objects start the walk; Show reaches children, indenting two spaces per level.
	foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Show(root, "");
	Console.WriteLine();
}

// What a player sees of an active object and its children.
void Show(Transform transform, string indent)
{
	var shown = transform.gameObject;
	// Returning here hides the whole subtree of an inactive object. The position is printed only
	// away from the origin.
	if (!shown.activeSelf) return;
	Console.WriteLine(indent + shown.name
		+ (shown.GetComponent<TextMeshProUGUI>() is { } label ? $" \"{label.text}\"" : "")
		+ (shown.GetComponent<TMP_InputField>() is { } field ? $" [{field.text}]" : "")
		+ (EventSystem.current.currentSelectedGameObject == shown ? " (selected)" : "")
		+ (shown.GetComponent<Button>() is { } button ? button.interactable ? " (button)" : " (disabled button)" : "")
		+ (shown.GetComponent<Slider>() is { } slider ? " value " + slider.value : "")
		+ (shown.GetComponent<Scrollbar>() is { } scrollbar ? " value " + scrollbar.value : "")
		+ (shown.GetComponent<CinemachineFreeLook>() is { } freeLook ? " priority " + freeLook.Priority : "")
		+ (transform.position.magnitude > 0 ? $" at {transform.position} facing {transform.eulerAngles.y:F0}" : ""));
	for (int i = 0; i < transform.childCount; i++) Show(transform.GetChild(i), indent + "  ");
}

GameObject Make(string name, GameObject parent = null)
{
	var gameObject = new GameObject(name);
	// A null parent leaves the object at the root.
	gameObject.transform.SetParent(parent?.transform);
	return gameObject;
}

// A component with its serialized fields set, as named pairs.
T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new() => Set(gameObject.AddComponent<T>(), fields);

// The fields come as name, value pairs; each name is looked up among T's public and non-public
// instance fields, and a name that is not found makes GetField return null and SetValue throw.
T Set<T>(T component, params object[] fields)
{
	for (int i = 0; i < fields.Length; i += 2)
	{
		typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
	}
	return component;
}

// The Action is stored in the button's onClick field, which Click invokes.
Button Button(GameObject parent, string name, Action onClick) => Add<Button>(Make(name, parent), "onClick", onClick);

GameObject Player()
{
	// The bullet is built first because the spawner on the player references it.
	var bullet = Make("Bullet");
	Add<NetworkObject>(bullet);
	Add<Rigidbody>(bullet);
	Add<BulletScript>(bullet);
	var player = Make("Player");
	Add<NetworkObject>(player);
	Add<CharacterController>(player);
	// The FreeLook is a child of the player, and the same component becomes the PlayerScript's
	// myCamera.
	Add<PlayerScript>(player, "myCamera", Add<CinemachineFreeLook>(Make("FreeLook", player)));
	// At speed 20, the tests expect a bullet fired from z 100 to be at z 196 after 4.8 seconds.
	Add<BulletsSpawner>(player, "BullerPrefab", bullet, "speed", 20f);
	Add<NetworkSpawnLogger>(player);
	return player;
}

GameObject[] Boot(GameObject player)
{
	var network = Make("NetworkManager");
	Add<NetworkManager>(network);
	Add<FacepunchTransport>(network);
	var saver = Make("LobbySaver");
	Add<LobbySaver>(saver);
	var loader = Make("SceneLoaderManager");
	var panel = Make("LoadingPanel", loader);
	// The loading panel starts hidden, with its five sliders under it.
	panel.SetActive(false);
	var sliders = Enumerable.Range(1, 5).Select(i => Add<Slider>(Make("Slider " + i, panel))).ToArray();
	Add<NetworkObject>(loader);
	Add<SceneLoaderManager>(loader, "playersSliders", sliders, "LoadingPanel", panel, "playerReference", player);
	return new[] { network, saver, loader };
}

GameObject[] MainMenu()
{
	var chat = Make("Chat");
	var scrollbar = Add<Scrollbar>(Make("Scrollbar", chat));
	// The scrollbar starts at 1; the chat test expects 0 after messages arrive.
	scrollbar.value = 1;
	var message = Make("Message");
	Add<TextMeshProUGUI>(message);
	Add<ChatMessageScript>(message, "ChatScroll", scrollbar);
	// The Message object serves as the template for each chat line, and its scrollbar is the one
	// shared with the chat.
	Add<ChatManager>(chat, "Scrollbar", scrollbar, "_messagesContainer", Make("Messages", chat),
		"_messageInputField", Add<TMP_InputField>(Make("MessageInput", chat)), "_messagePrefab", message);

	var steam = Make("SteamCallbacksManager");
	// Added without field values, because its references are only set below, once the menu objects
	// exist.
	var callbacks = steam.AddComponent<SteamCallbacksManager>();
	var menu = Make("MainMenu");
	Button(menu, "Create", callbacks.CreateLobby);
	var lobbyIdInput = Add<TMP_InputField>(Make("LobbyIdInput", menu));
	Button(menu, "Join", callbacks.JoinLobbyWithId);
	var inLobby = Make("InLobbyMenu");
	inLobby.SetActive(false);
	var lobbyIdText = Add<TextMeshProUGUI>(Make("LobbyID", inLobby));
	Button(inLobby, "Copy", callbacks.CopyToClipboard);
	Button(inLobby, "Leave", callbacks.LeaveLobby);
	var start = Button(inLobby, "Start", callbacks.StartLobbyServer);
	// Start begins disabled; the tests expect it enabled for the lobby's creator and still
	// disabled for someone who joined.
	start.interactable = false;
	Set(callbacks, "LobbyIDText", lobbyIdText, "LobbyIdInputField", lobbyIdInput, "MainMenu", menu, "InLobbyMenu", inLobby,
		"StartGameButton", start.gameObject);

	var clients = Make("ConnectedClients");
	Add<NetworkObject>(clients);
	Add<ConnectedClients>(clients);

	var lobbyPlayers = Make("LobbyPlayers");
	var places = Enumerable.Range(0, 5).Select(i => Make("Place " + (i + 1), lobbyPlayers).transform).ToArray();
	// The places sit at x = 2i - 4 (-4, -2, 0, 2, 4) and z 5.
	for (int i = 0; i < places.Length; i++) places[i].position = new Vector3(2 * i - 4, 0, 5);
	Add<LobbyPlayersSpawners>(lobbyPlayers, "playerPrefab", Make("LobbyModel"), "PlayersObjects", Make("Players", lobbyPlayers), "PlayersPositions", places);
	return new[] { chat, steam, menu, inLobby, clients, lobbyPlayers };
}

GameObject[] GamePlay()
{
	var camera = Make("Main Camera");
	// The tag marks it as the main camera.
	camera.tag = "MainCamera";
	var buttons = Make("Buttons");
	// Each button calls a method of a component added to the Buttons object itself.
	Button(buttons, "Menu", buttons.AddComponent<BacktoMainMenu>().LoadMainMenu);
	Button(buttons, "Back", buttons.AddComponent<BackToPreviousScene>().pressed);
	return new[] { camera, buttons };
}
