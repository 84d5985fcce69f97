/*
 * Finds one LoadSceneManager in the scene on first request and returns it each time after, letting
 * callers load a scene by name or quit the application.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadSceneManager : MonoBehaviour
{
    static LoadSceneManager loadSceneManager;
    
    public static LoadSceneManager Instance()
    {
        // If no instance is found, the error is logged, null is returned, and the search runs
        // again on the next call.
        if (!loadSceneManager)
        {
            loadSceneManager = FindObjectOfType(typeof(LoadSceneManager)) as LoadSceneManager;

            if (!loadSceneManager)
            {
                Debug.LogError("There needs to be one active LoadSceneManager script on a GameObject in your scene.");
            }
        }

        return loadSceneManager;
    }

    public void CarregaNovaCena(string nomeCena)
    {
        SceneManager.LoadScene(nomeCena);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
    
}
