/*
 * The owner's right mouse click (button 1) asks the server to spawn a networked bullet at this
 * spawner's position, moving forward at speed.
 */
using Unity.Netcode;
using UnityEngine;

public class BulletsSpawner : NetworkBehaviour
{
   [SerializeField] private GameObject BullerPrefab;
   [SerializeField] private float speed=1;
    // Update is called once per frame
    void Update()
    {
        if(!IsOwner) return;
        if (Input.GetMouseButtonDown(1))
        {
            SpawnBulletServerRpc();
        }
    }
    [ServerRpc(RequireOwnership = false)]
    private void SpawnBulletServerRpc()
    {
        GameObject b=Instantiate(BullerPrefab,transform.position,transform.rotation);
        // Spawning with destroyWithScene false keeps the bullet from being destroyed when its
        // scene unloads.
        b.GetComponent<NetworkObject>().Spawn(false);
        b.GetComponent<Rigidbody>().velocity=transform.forward*speed;
    }
}
