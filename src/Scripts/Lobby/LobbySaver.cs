/*
 * Persistent singleton holding the current Steam lobby across scenes; it leaves that lobby when
 * the application quits.
 */
using Steamworks.Data;
using UnityEngine;

public class LobbySaver : MonoBehaviour
{
public static LobbySaver instance;

public Lobby? CurrentLobby = null;
void Awake()
{
 if(instance == null)
 {
 instance = this;
 }else
 {
 Destroy(gameObject);
 }
 DontDestroyOnLoad(gameObject);
}
private void OnApplicationQuit()
{
   Disconnect();
}
private void Disconnect()
{
   CurrentLobby?.Leave();
}
}
