/*
 * When pressed, loads the build-index predecessor of the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackToPreviousScene : MonoBehaviour
{
	
	    public void pressed()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
	}

}
