using UnityEngine;
using Unity.Netcode;

public class BacktoMainMenu : MonoBehaviour
{
    //method to execute when its selected
    public void LoadMainMenu()
    {
        // Loads through the network scene manager so connected clients switch scenes too.
        NetworkManager.Singleton.SceneManager.LoadScene("MainMenu", UnityEngine.SceneManagement.LoadSceneMode.Single);
    }
}
