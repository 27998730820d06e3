/*
 * Owner-side lifetime countdown: once timer, default five seconds, drops below zero, the owner
 * despawns and destroys the bullet's network object.
 */
using UnityEngine;
using Unity.Netcode;

public class BulletScript : NetworkBehaviour
{
   [SerializeField] private float timer=5;
    
    // Update is called once per frame
    void Update()
    {
        if(!IsOwner) return;
        timer-=Time.deltaTime;
        if(timer<0){
            gameObject.GetComponent<NetworkObject>().Despawn(true);
        }
    }
}
