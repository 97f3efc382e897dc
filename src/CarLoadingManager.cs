/*
 * Loads scenes and lives across scene loads. The first copy is kept; a copy made by a reloaded
 * scene destroys itself. IsInitialLoad is true until the daily rewards check of the app's first
 * scene load turns it off.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CarLoadingManager : MonoSingleton<CarLoadingManager>
{
    public bool IsInitialLoad { get; set; } = true;

    private void Awake()
    {
        var kept = Instance;
        if (kept != null && kept != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
