// Stand-in for Facepunch.Steamworks: lobbies in memory; the acts of the local user and of those the example plays.
// Events reach the game only where Steam would tell the local user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
	public enum Result { OK = 1 }

	public struct SteamId
	{
		public ulong Value;
		public static implicit operator ulong(SteamId id) => id.Value;
		public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
		public override string ToString() => Value.ToString();
	}

	public static class SteamClient
	{
		public static readonly Dictionary<ulong, string> users = new();
		public static SteamId SteamId { get; private set; }
		public static string Name => users[SteamId];

		public static void Init(string name) => SteamId = AddUser(name);

		public static SteamId AddUser(string name)
		{
			SteamId id = 76561198000000001 + (ulong)users.Count;
			users[id] = name;
			return id;
		}
	}

	public static class SteamFriends
	{
		internal static (Lobby lobby, SteamId from)? invite;
		public static event Action<Lobby, SteamId> OnGameLobbyJoinRequested;

		// The local user accepting the last invite in the overlay.
		public static void AcceptInvite()
		{
			if (invite is { } last) OnGameLobbyJoinRequested?.Invoke(last.lobby, last.from);
		}
	}

	public class LobbyRecord
	{
		public SteamId Owner;
		public int MaxMembers;
		public bool Public, Joinable;
		public readonly List<SteamId> Members = new();
		public readonly Dictionary<string, string> Data = new();
	}

	public struct LobbyQuery
	{
		public Task<Lobby[]> RequestAsync() =>
			Task.FromResult(SteamMatchmaking.lobbies.Where(l => l.Value.Public && l.Value.Joinable).Select(l => new Lobby(l.Key)).ToArray());
	}

	public static class SteamMatchmaking
	{
		static ulong lastLobbyId = 109775240000000000;
		public static readonly Dictionary<ulong, LobbyRecord> lobbies = new();
		public static event Action<Result, Lobby> OnLobbyCreated;
		public static event Action<Lobby> OnLobbyEntered;
		public static event Action<Lobby, Friend> OnLobbyMemberJoined, OnLobbyMemberLeave;
		public static event Action<Friend, Lobby> OnLobbyInvite;
		public static event Action<Lobby, Friend, string> OnChatMessage;
		public static LobbyQuery LobbyList => new LobbyQuery();

		/// <summary>
		/// The task is already complete, and OnLobbyCreated and OnLobbyEntered have fired before it
		/// is returned, whereas Facepunch.Steamworks raises them from later Steam callbacks.
		/// </summary>
		public static Task<Lobby?> CreateLobbyAsync(int maxMembers) => Task.FromResult<Lobby?>(CreateLobby(SteamClient.SteamId, maxMembers));

		public static Task<Lobby?> JoinLobbyAsync(SteamId lobbyId) =>
			Task.FromResult<Lobby?>(Enter(SteamClient.SteamId, new Lobby(lobbyId)) ? new Lobby(lobbyId) : null);

		public static Lobby CreateLobby(SteamId user, int maxMembers)
		{
			var lobby = new Lobby(++lastLobbyId);
			lobbies[lobby.Id] = new LobbyRecord { Owner = user, MaxMembers = maxMembers };
			if (user == SteamClient.SteamId) OnLobbyCreated?.Invoke(Result.OK, lobby);
			Enter(user, lobby);
			return lobby;
		}

		public static bool Enter(SteamId user, Lobby lobby)
		{
			// Only a full or missing lobby refuses entry: the Joinable flag is not checked here,
			// while Steam refuses to let users enter a lobby set unjoinable.
			if (!lobbies.TryGetValue(lobby.Id, out var record) || record.Members.Count >= record.MaxMembers) return false;
			record.Members.Add(user);
			if (user == SteamClient.SteamId) OnLobbyEntered?.Invoke(lobby);
			else if (record.Members.Contains(SteamClient.SteamId)) OnLobbyMemberJoined?.Invoke(lobby, new Friend(user));
			return true;
		}

		// The lobby goes with its last member; the owner's place passes on.
		public static void Leave(SteamId user, Lobby lobby)
		{
			var record = lobbies[lobby.Id];
			record.Members.Remove(user);
			if (record.Members.Count == 0) lobbies.Remove(lobby.Id);
			else if (record.Owner == user) record.Owner = record.Members[0];
			if (record.Members.Contains(SteamClient.SteamId)) OnLobbyMemberLeave?.Invoke(lobby, new Friend(user));
		}

		public static void Say(SteamId user, Lobby lobby, string message)
		{
			if (lobbies[lobby.Id].Members.Contains(SteamClient.SteamId)) OnChatMessage?.Invoke(lobby, new Friend(user), message);
		}

		public static void Invite(SteamId user, Lobby lobby)
		{
			SteamFriends.invite = (lobby, user);
			OnLobbyInvite?.Invoke(new Friend(user), lobby);
		}
	}
}

namespace Steamworks.Data
{
	public struct Lobby
	{
		public Lobby(SteamId id) => Id = id;
		public SteamId Id { get; }
		LobbyRecord Record => SteamMatchmaking.lobbies[Id];
		public int MemberCount => Record.Members.Count;
		public Friend Owner => new Friend(Record.Owner);
		public bool IsOwnedBy(SteamId id) => Record.Owner == id;
		public void Join() => SteamMatchmaking.Enter(SteamClient.SteamId, this);
		public void Leave() => SteamMatchmaking.Leave(SteamClient.SteamId, this);
		public void SendChatString(string message) => SteamMatchmaking.Say(SteamClient.SteamId, this, message);
		public void SetPublic() => Record.Public = true;
		public void SetData(string key, string value) => Record.Data[key] = value;
		public void SetJoinable(bool joinable) => Record.Joinable = joinable;

		/// <summary>
		/// Does nothing here, while Facepunch.Steamworks asks Steam for the lobby's current data.
		/// </summary>
		public void Refresh() { }
	}

	public struct Friend
	{
		public Friend(SteamId id) => Id = id;
		public SteamId Id { get; }
		public string Name => SteamClient.users[Id];
	}
}
