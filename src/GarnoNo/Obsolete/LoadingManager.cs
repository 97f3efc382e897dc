/*
 * Sets up the app at startup and switches content scenes additively: one scene stays loaded while
 * a single content scene, tracked by name in PreviousScene, is replaced on each LoadScene call.
 * Start runs Initialize, which loads the initial scene, and then, when WillLoadPermanentScenes is
 * set, loads the permanent scenes. The class is marked obsolete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarnoNo.Obsolete
{
  [System.Obsolete]
  public class LoadingManager : MonoSingleton<LoadingManager>
  {
    public string InitialScene = "Menu";
    public string PreviousScene = string.Empty;

    public List<string> PermanentScenes;

    public bool WillLoadPermanentScenes = false;

    public bool LoadAsync;

    protected void Awake()
    {
      // Fixes the target frame rate at 60, keeps the screen from dimming, and stops touches from
      // also raising mouse events.
      Application.targetFrameRate = 60;
      Screen.sleepTimeout = SleepTimeout.NeverSleep;
      Input.simulateMouseWithTouches = false;
    }

    protected void Start()
    {
      Initialize();

      if (WillLoadPermanentScenes)
        LoadPermanentScenes();
    }

    protected virtual void Initialize()
    {
      LoadInitialScene();
    }

    void Update()
    {
    }

    /// <summary>
    /// Loads the new scene before unloading the old one by name, so the loaded scene count does not
    /// drop to one between the two steps. PreviousScene must name a scene that is currently loaded.
    /// </summary>
    public virtual void LoadScene(string name)
    {
      string previousSceneName = LoadingManager.Instance.PreviousScene;
      SceneManager.LoadScene(name, LoadSceneMode.Additive);
      SceneManager.UnloadSceneAsync(previousSceneName);
      LoadingManager.Instance.PreviousScene = name;
    }

    public static void LoadInitialScene()
    {
      
      // A count of one means only this manager's scene is open, so the initial scene is loaded.
      // Otherwise the scene at index 1 is taken as the current content scene and nothing is
      // loaded.
      if(SceneManager.sceneCount == 1)
      {
        if(Instance.LoadAsync == false)
        {
          SceneManager.LoadScene(Instance.InitialScene, LoadSceneMode.Additive);
        }
        else
        {
          Instance.StartCoroutine(Instance.LoadSceneAsync(Instance.InitialScene));  
        }
        
        // Set at once, even when the asynchronous load has not finished yet.
        Instance.PreviousScene = Instance.InitialScene;
      }
      else
      {
        Instance.PreviousScene = SceneManager.GetSceneAt(1).name;
      }
    }

    IEnumerator LoadSceneAsync(string nameOfScene)
    {
      AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(nameOfScene, LoadSceneMode.Additive);

      // Yields one frame at a time until the load reports done. The coroutine does nothing after
      // that.
      while(!asyncLoad.isDone)
      {
        yield return null;
      }
    }

    private void LoadPermanentScenes()
    {
      // PermanentScenes must not be null here. Each scene is loaded additively after the initial
      // scene.
      foreach(var sceneName in PermanentScenes)
      {
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
      }
    }
  }
}
