/*
 * Loads a logo texture from an asset bundle and puts it on a set of UI images. It also loads a
 * minigame scene additively and moves the scene's intro and minigame panels under a shared parent.
 * Awake publishes one instance so other code can reach it. Each flow runs as coroutines that wait
 * for their loading step, and the finished property reports completion to callers that poll it.
 * The minigame flow stores the panels it extracts in GeneralData.Instance and links the intro
 * panel's placeholder to the minigame panel, so one leads to the next.
 */
using System.Collections;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Object = System.Object;


using AssetBundles;


public class GeneralDataAssetBundle : MonoBehaviour
{
    public delegate void LoadMinigameCallback(GameObject go);

    /// <summary>
    /// Polled completion flag. LoadPulse sets it to the opposite of wait, so passing wait false
    /// reports finished at once, while BeginPulse and BeginMinigame set it true when their work
    /// ends.
    /// </summary>
    public bool finished { get; set; }

    public Image[] pulseLogos;

    public Transform minigameParent;

    /// <summary>
    /// Static handle set in Awake; with several of these components awake, the last one to wake is
    /// the one stored.
    /// </summary>
    public static GeneralDataAssetBundle instance;
    private AssetBundle bundle;
    private string assetPath = "https://cdn.content-host.example/apps/AssetTest/AssetBundles/";

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// With wait true, finished stays false until BeginPulse completes; with wait false it is true
    /// immediately, although the coroutine still runs.
    /// </summary>
    public void LoadPulse(string logo, bool wait = true)
    {
        finished = !wait;
        StartCoroutine(BeginPulse(logo));
    }

    protected IEnumerator Initialize()
    {
        AssetBundleManager.SetSourceAssetBundleURL(assetPath);

        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        var request = AssetBundleManager.Initialize();
        // A null request is skipped, so the coroutine ends without waiting on a manifest load.
        if (request != null)
            yield return StartCoroutine(request);
    }

    IEnumerator BeginPulse(string logo)
    {
        yield return StartCoroutine(Initialize());

        // An empty logo name skips the texture load, but finished is still set afterwards.
        if (logo != string.Empty)
        {
            yield return StartCoroutine(PulseTexture2DAsync("pulse", logo));
        }

        finished = true;
        yield return null;
    }

    protected IEnumerator PulseTexture2DAsync(string assetBundleName, string logo)
    {
        var request = AssetBundleManager.LoadAssetAsync(assetBundleName, logo, typeof(Texture2D));

        // No request means no asset can be loaded, so the images keep their current sprites.
        if (request == null)
        {
            yield break;
        }

        yield return StartCoroutine(request);

        // Get the asset.
        Texture2D texture = request.GetAsset<Texture2D>();

        // Unity's bool conversion is false for a missing or destroyed texture, which also leaves
        // the images unchanged.
        if (texture)
        {
            // Initialize the instance.
            Sprite sprit = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 1), 1);

            foreach (Image pulseLogo in pulseLogos)
            {
                pulseLogo.sprite = sprit;
            }
        }
    }

    protected IEnumerator AsyncGameObjectMinigame(string assetBundleName, string assetName, int index)
    {
        var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));

        if (request == null)
        {
            yield break;
        }

        yield return StartCoroutine(request);

        yield return null;
    }

    protected IEnumerator AsyncMinigame(string levelName, LoadMinigameCallback loadMinigameCallback)
    {
        yield return StartCoroutine(InitializeLevelAsync(levelName, loadMinigameCallback));

        // Links the intro's placeholder to the minigame panel whenever both are set. This differs
        // from the link inside InitializeLevelAsync, which also checks the intro's name.
        if (GeneralData.Instance.panelMinigameIntro != null && GeneralData.Instance.panelMinigame != null)
        {
            GeneralData.Instance.panelMinigameIntro.GetComponentInChildren<PlaceholderPanel>(true).nextObject = GeneralData.Instance.panelMinigame;
        }

        yield return null;
    }

    //Async load for scenes
    protected IEnumerator InitializeLevelAsync(string levelName, LoadMinigameCallback loadMinigameCallback)
    {
        // Additive loading keeps the current scene; the loaded scene is unloaded again at the end,
        // once its panels have been moved out.
        AsyncOperation request = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName, UnityEngine.SceneManagement.LoadSceneMode.Additive);

        if (request == null)
        {
            yield break;
        }

        // Polls once per frame until the load completes, so the scene's root objects are available
        // below.
        while (!request.isDone)
            yield return null;

        UnityEngine.SceneManagement.Scene scene =
            UnityEngine.SceneManagement.SceneManager.GetSceneByName(levelName);

        GameObject[] gos = scene.GetRootGameObjects();

        // Only the first root object is searched for the intro and minigame panels.
        GameObject go = gos[0];

        CourseDataLoader[] courseDataLoaders = GeneralData.Instance.GetComponentsInChildren<CourseDataLoader>(true);

        foreach (CourseDataLoader _cdl in courseDataLoaders)
        {
            // Picks the course loader whose object name ends with the level name, ignoring case;
            // for example, "CourseData_Quiz" matches level "quiz". Only the first match is
            // translated.
            if (_cdl.gameObject.name.EndsWith(levelName, System.StringComparison.OrdinalIgnoreCase))
            {
                translate.instance.LoadCourseTranslation(_cdl);
                break;
            }
        }

        // Only the first MinigameIntro is taken. Reparenting with worldPositionStays false keeps
        // its local layout under minigameParent and moves it out of the scene that is unloaded
        // below.
        foreach (MinigameIntro mg in go.GetComponentsInChildren<MinigameIntro>(true))
        {
            mg.transform.SetParent(minigameParent, false);
            translate.instance.ProcessStrings(mg.gameObject);
            mg.gameObject.SetActive(false);
            GeneralData.Instance.panelMinigameIntro = mg.gameObject;
            break;
        }

        foreach (Minigame mg in go.GetComponentsInChildren<Minigame>(true))
        {
            mg.transform.SetParent(minigameParent, false);
            translate.instance.ProcessStrings(mg.gameObject);
            mg.gameObject.SetActive(false);
            GeneralData.Instance.panelMinigame = mg.gameObject;
            break;
        }

        // The callback receives GeneralData's minigame panel, which is still the earlier one if
        // this scene contained no Minigame.
        if (loadMinigameCallback != null)
        {
            loadMinigameCallback(GeneralData.Instance.panelMinigame);
        }

        // Links the intro to the minigame only when the intro object's name ends with
        // GeneralData.CourseMnemonic, ignoring case.
        if (GeneralData.Instance.panelMinigameIntro.gameObject.name.EndsWith(GeneralData.CourseMnemonic,
            System.StringComparison.OrdinalIgnoreCase))
        {
            GeneralData.Instance.panelMinigameIntro.GetComponentInChildren<PlaceholderPanel>(true).nextObject
                = GeneralData.Instance.panelMinigame;
        }

        // The unload is started but not awaited, so the coroutine ends before the scene is gone.
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene);
    }

    public IEnumerator GetAssetBundle(string bundleName)
    {
        yield return null;
    }

    public void LoadMinigame(string levelName, LoadMinigameCallback loadMinigameCallback, bool wait = true)
    {
    }

    /// <summary>
    /// Runs the minigame load and then raises finished, in the same way BeginPulse does for the
    /// logo.
    /// </summary>
    IEnumerator BeginMinigame(string levelName, LoadMinigameCallback loadMinigameCallback)
    {
        yield return StartCoroutine(AsyncMinigame(levelName, loadMinigameCallback));

        finished = true;
        yield return null;
    }
}
