/*
 * Fetches a kit's platform-specific bundle from remote storage into the kit's local data folder,
 * and picks the tutorial or the game menu. GetKitResources first sets the kit as MainManager's
 * current kit, then downloads only when the kit does not report itself as downloaded. Both are
 * coroutines and must be run by a MonoBehaviour.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class FilesManager : MonoBehaviour {
    public delegate void OnGetKitResources ();

    static public FilesManager Instance { 
        // Searches the scene on every read instead of caching, so it yields null when no
        // FilesManager exists.
        get { return FindObjectOfType<FilesManager> (); }
    }

    public static string Platform {
        get {
            // Every platform other than Android, the editor included, maps to "ios".
            return Application.platform == RuntimePlatform.Android ? "android" : "ios";
        }
    }

    private MenuManager menuManager;

    void Start () {
        menuManager = FindObjectOfType<MenuManager>();
    }

    public static System.Collections.IEnumerator GetKitResources(Kit kit) {
        MainManager.Instance.CurrentKit = kit;
        if (kit.IsDownloaded) yield break;

        yield return DownloadKitResources(kit);
    }

    public static System.Collections.IEnumerator DownloadKitResources(Kit kit) {
        var productionUrl = "https://storage.tiles.example/tiles/" + kit.Id + "/" + Platform + ".kit";
        var developmentUrl = "https://dev-storage.tiles.example/tiles/" + kit.Id + "/" + Platform + ".kit";
        // Debug builds fetch from the development host, and release builds fetch from production.
        var url = Debug.isDebugBuild ? developmentUrl : productionUrl;
        WWW www = new WWW(url);
        yield return www;

        // On an error the coroutine ends without creating the folder or writing a file.
        if (!string.IsNullOrEmpty(www.error)) {
            Debug.LogError("Download failed: " + www.error);
            www.Dispose();
            yield break;
        }

        if(!Directory.Exists(kit.DataPath)) {
            Directory.CreateDirectory(kit.DataPath);
        }
        File.WriteAllBytes(kit.AssetBundlePath, www.bytes);
        www.Dispose();
    }

    private void goToGame() {
        // Only the key's presence decides. The first call shows the tutorial and stores the flag,
        // so later calls go straight to the game.
        if (!PlayerPrefs.HasKey("played_tutorial")) {
            menuManager.TutorialAction();
            PlayerPrefs.SetInt("played_tutorial", 1);
            PlayerPrefs.Save();
        } else {
            menuManager.GameAction();
        }
     }
}
