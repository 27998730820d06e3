/*
 * Component exposing a public, parameterless KickPlayer method for other code to call.
 */
using UnityEngine;

public class PlayerLobbyControl : MonoBehaviour
{
    public void KickPlayer(){

    }
}
