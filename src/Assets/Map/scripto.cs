using UnityEngine;
using UnityEngine.SceneManagement;

public class scripto : MonoBehaviour
{
	
	    public void pressed()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
	}

}
