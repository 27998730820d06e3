// Stand-in for Netcode for GameObjects and the Facepunch transport. This process is server and client 0 as host; an RPC
// runs where it is called. A client has no remote host here, so it stays connecting.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
	public class ServerRpcAttribute : Attribute
	{
		public bool RequireOwnership = true;
	}

	public class ClientRpcAttribute : Attribute { }

	public struct ClientRpcParams
	{
		public ClientRpcSendParams Send;
	}

	public struct ClientRpcSendParams
	{
		public ulong[] TargetClientIds;
	}

	public class NetworkManager : MonoBehaviour
	{
		public const ulong ServerClientId = 0;
		public static NetworkManager Singleton { get; private set; }
		public bool IsServer { get; private set; }
		public bool IsHost { get; private set; }
		public bool IsClient { get; private set; }
		public NetworkSceneManager SceneManager { get; private set; }
		public event Action<ulong> OnClientConnectedCallback;

		void Awake()
		{
			Singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Returns nothing here, while Netcode for GameObjects returns whether the host started.
		/// </summary>
		public void StartHost()
		{
			IsServer = IsHost = IsClient = true;
			SceneManager = new NetworkSceneManager();
			NetworkObject.SpawnSceneObjects();
			OnClientConnectedCallback?.Invoke(ServerClientId);
		}

		public void StartClient()
		{
			IsClient = true;
			SceneManager = new NetworkSceneManager();
		}

		public void Shutdown()
		{
			IsServer = IsHost = IsClient = false;
			foreach (var networkObject in FindObjectsOfType<NetworkObject>()) networkObject.IsSpawned = false;
		}
	}

	public class NetworkSceneManager
	{
		public event Action<ulong, string, LoadSceneMode, AsyncOperation> OnLoad;
		public event Action<ulong, string, LoadSceneMode> OnLoadComplete;
		public event Action<string, LoadSceneMode, List<ulong>, List<ulong>> OnLoadEventCompleted;

		/// <summary>
		/// No status comes back and no server check is made, unlike Netcode for GameObjects, which
		/// returns a status that refuses loads not started by the server.
		/// </summary>
		public void LoadScene(string sceneName, LoadSceneMode loadSceneMode)
		{
			var clients = new List<ulong> { NetworkManager.ServerClientId };
			var operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
			foreach (var client in clients) OnLoad?.Invoke(client, sceneName, loadSceneMode, operation);
			operation.completed += _ =>
			{
				NetworkObject.SpawnSceneObjects();
				foreach (var client in clients) OnLoadComplete?.Invoke(client, sceneName, loadSceneMode);
				OnLoadEventCompleted?.Invoke(sceneName, loadSceneMode, clients, new List<ulong>());
			};
		}
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public bool IsOwner => GetComponent<NetworkObject>().IsOwner;
		public bool IsServer => NetworkManager.Singleton.IsServer;
		public virtual void OnNetworkSpawn() { }
	}

	public class NetworkObject : MonoBehaviour
	{
		public bool IsSpawned { get; internal set; }
		public ulong OwnerClientId { get; private set; }
		public bool IsOwner => IsSpawned && OwnerClientId == NetworkManager.ServerClientId;

		/// <summary>
		/// Spawning needs no running server here, unlike Netcode for GameObjects, which throws when
		/// it is called off the server.
		/// </summary>
		public void Spawn(bool destroyWithScene = false) => SpawnWithOwnership(NetworkManager.ServerClientId, destroyWithScene);

		public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false)
		{
			OwnerClientId = clientId;
			IsSpawned = true;
			foreach (var behaviour in gameObject.components.OfType<NetworkBehaviour>()) behaviour.OnNetworkSpawn();
		}

		public void Despawn(bool destroy = true)
		{
			IsSpawned = false;
			if (destroy) Destroy(gameObject);
		}

		// The objects placed in the scenes, on start and after each load.
		internal static void SpawnSceneObjects()
		{
			foreach (var networkObject in FindObjectsOfType<NetworkObject>())
			{
				if (!networkObject.IsSpawned) networkObject.Spawn();
			}
		}
	}
}

namespace Netcode.Transports.Facepunch
{
	public class FacepunchTransport : MonoBehaviour
	{
		public ulong targetSteamId;
	}
}
