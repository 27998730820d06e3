/*
 * Shows a loading panel with one slider per lobby member while Netcode loads a scene, and on the
 * server spawns a player object for each client that finished loading GamePlay. Handlers are
 * attached on network spawn; the OnLoad handler resets the shared loadedClients counter, and each
 * per-client completion then fills the next slider. At startup it waits for the network manager
 * and lobby saver singletons before moving to the next build index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoaderManager : NetworkBehaviour
{
	[SerializeField] private Slider[] playersSliders;
	[SerializeField] private GameObject LoadingPanel;
	public static SceneLoaderManager instance;
	[SerializeField] private GameObject playerReference;
	private int loadedClients;


	private void Awake()
	{
		instance = this;

		// Kept across scene loads so the subscribed handlers and the static instance survive the
		// loads they track.
		DontDestroyOnLoad(this);
	}


	public override void OnNetworkSpawn()
	{
		NetworkManager.Singleton.SceneManager.OnLoad += SceneStartedLoading;
		NetworkManager.Singleton.SceneManager.OnLoadComplete += SceneLoadComplete;
		NetworkManager.Singleton.SceneManager.OnLoadEventCompleted += AllClientsDoneLoading;
	}


	public void OnDisable()
	{
		if (NetworkManager.Singleton == null) return;
		NetworkManager.Singleton.SceneManager.OnLoad -= SceneStartedLoading;
		NetworkManager.Singleton.SceneManager.OnLoadComplete -= SceneLoadComplete;
		NetworkManager.Singleton.SceneManager.OnLoadEventCompleted -= AllClientsDoneLoading;
	}

	private void SceneLoadComplete(ulong clientId, string sceneName, LoadSceneMode loadSceneMode)
	{
		// Sliders fill in completion order rather than by clientId; for example, the third client
		// to finish sets playersSliders[2].
		playersSliders[loadedClients++].value = 1;
	}


	private void SceneStartedLoading(ulong clientId, string sceneName, LoadSceneMode loadSceneMode,
		AsyncOperation asyncOperation)
	{
		loadedClients = 0;
		foreach (var slider in playersSliders)
		{
			slider.gameObject.SetActive(false);
		}

		// With no current lobby the nullable comparison is false, so no sliders are shown.
		for (int i = 0; i < LobbySaver.instance.CurrentLobby?.MemberCount; i++)
		{
			playersSliders[i].gameObject.SetActive(true);
		}

		LoadingPanel.SetActive(true);
	}

	private void AllClientsDoneLoading(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted,
		List<ulong> clientsTimedOut)
	{
		if (sceneName == "GamePlay" && IsServer)
		{
			foreach (var client in clientsCompleted)
			{
				var ob = Instantiate(playerReference, new Vector3(100, 100, 100), transform.rotation);
				// Only clients in clientsCompleted get a player; passing true ties the object's
				// lifetime to the scene.
				ob.GetComponent<NetworkObject>().SpawnWithOwnership(client, true);
			}
		}

		StartCoroutine(HideLoadingPanel());
	}

	private IEnumerator HideLoadingPanel()
	{
	
		yield return new WaitForSeconds(0.4f);
		LoadingPanel.SetActive(false);
	}


	private void Start()
	{
		StartCoroutine(LoadMainMenu());
	}

	private IEnumerator LoadMainMenu()
	{
		yield return new WaitUntil(() => NetworkManager.Singleton != null && LobbySaver.instance != null);
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
	}
}
