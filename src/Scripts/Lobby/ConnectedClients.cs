/*
 * When a client connects, the host sends a ClientRpc to that client only, and the client replies
 * with its Steam name and ID through a ServerRpc that the server logs.
 */
using Unity.Netcode;
using UnityEngine;
using Steamworks;

public class ConnectedClients : NetworkBehaviour
{
    void OnEnable()
    {
        NetworkManager.Singleton.OnClientConnectedCallback += PlayerConnected;
    }


    void OnDisable()
    {
        NetworkManager.Singleton.OnClientConnectedCallback -= PlayerConnected;
    }

    private void PlayerConnected(ulong clientId)
    {
        Debug.Log("I connected");
        if(NetworkManager.Singleton.IsHost){
            Debug.Log("I connected");
            // Targeting only clientId stops already connected clients from re-sending their data
            // on every new connection.
            ClientRpcParams clientRpcParams=new ClientRpcParams{Send=new ClientRpcSendParams{TargetClientIds=new ulong[]{clientId}}};
            GetPlayerDataClientRPC(clientRpcParams);
        }
    }
    [ClientRpc]
    private void GetPlayerDataClientRPC(ClientRpcParams client = default)
    {
        Debug.Log("I connected");
       SetPlayerDataServerRPC(SteamClient.Name, SteamClient.SteamId);
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetPlayerDataServerRPC(string name,ulong id)
    {
        Debug.Log(name+"   "+id);
    }


}
