/*
 * Switches scenes behind a loading screen. It stores a payload for the next scene, fades the
 * screen in, loads the scene asynchronously while updating the progress bar, waits a set delay,
 * then fades the screen out. The screen is made once from a prefab and kept across scene loads.
 * The coroutine runs on the screen because the asset cannot run coroutines itself.
 */
using System;
using System.Collections;
using UI.Screen;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "Scene Loader", menuName = "Scene Loader")]
public sealed class SceneLoader : ScriptableObject
{
    [SerializeField] private LoadingScreen loaderScreenPrefab;
    /// <summary>
    /// Seconds to wait after loading finishes, before unused assets are released and the screen
    /// fades out.
    /// </summary>
    [SerializeField] private float afterLoadSafeTime;
            
    [field: NonSerialized] public object ScenePayload { get; private set; }
    
    [NonSerialized] private LoadingScreen loadingScreen;

    public void LoadScene(string sceneName, object payload = null)
    {
        // This is set before loading starts, so the new scene can read it. It stays until the next
        // call.
        ScenePayload = payload;
        PrepareLoadingScreen();
        loadingScreen.gameObject.SetActive(true);
        loadingScreen.StartCoroutine(LoadSceneAnimated(sceneName));
    }

    private IEnumerator LoadSceneAnimated(string sceneName)
    {
        yield return loadingScreen.ShowFaded();
        yield return ProcessSceneLoading(sceneName, loadingScreen.Progress);
        yield return loadingScreen.HideFaded();

        loadingScreen.gameObject.SetActive(false);
    }

    private void PrepareLoadingScreen()
    {
        if (loadingScreen == null)
        {
            loadingScreen = Instantiate(loaderScreenPrefab);
            DontDestroyOnLoad(loadingScreen.gameObject);
        }
    }

    private IEnumerator ProcessSceneLoading(string sceneName, Action<float> progress)
    {
        var operation = SceneManager.LoadSceneAsync(sceneName);
        operation.allowSceneActivation = true;

        while (!operation.isDone)
        {
            progress(operation.progress);
            yield return null;
        }
        
        yield return new WaitForSeconds(afterLoadSafeTime);
        
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
