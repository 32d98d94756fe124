/*
 * Describes one kit. Its metadata is copied from a KitData record, and per-kit progress is stored
 * in PlayerPrefs under keys built from Id. An AssetBundle holds the kit's JSON and its two music
 * clips. The bundle is either in streaming assets, found by Name and platform, or downloaded into
 * persistent data, found by Id. The load methods first reuse an already loaded bundle with the
 * matching name and only then open the file; UnloadAssetBundle releases it. LoadLevelData parses
 * the tiles, may scatter coin tiles among them, gives each tile a time from BPM and sorts the
 * tiles by it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[Serializable]
public class Kit
{
    public enum MusicLayer
    {
        Back,
        Front
    }

	public delegate void LoadMusicDone(AudioClip audioClip);

    public delegate void LoadMusicUpdate(float progress);

    public Color ColorBackground;
    public Color ColorKitName;
    public int Id;
    public string Name;
    public string AuthorName;
    public string MusicTitle;
    public int Price;
    public readonly bool Locked;
    public float Points;
    public int MaxScore;
    public int Difficult;
    public bool ShouldDelete;
    public float BPM;
    public float BPMMetronome;
    public int Coins;
    public bool IsPurchasedRemote;
    public int Order;
    public bool IsPremium;
    public bool IsDeleted;
    public float Speed;

    public bool IsStoredInStreamingAssets = false;

    AssetBundle assetBundle;

    public Kit()
    {

    }

    public Kit(KitData data)
    {
        // colorBackground holds three 0-255 components separated by semicolons, e.g. "255;128;0"
        // gives (1, 0.502, 0, 1); alpha is always 1.
        string[] color = data.colorBackground.Split(';');
        ColorBackground = new Color(float.Parse(color[0]) / 255, float.Parse(color[1]) / 255, float.Parse(color[2]) / 255, 1);
        Id = data.id;
        Name = data.name;
        AuthorName = data.authorName;
        MusicTitle = data.musicTitle;
        Price = data.price;
        MaxScore = data.maxScore;
        Difficult = data.difficult;
        Points = 0;
        ShouldDelete = data.isDeleted;
        Coins = data.coins;
        BPM = data.bpm;
        BPMMetronome = data.bpmMetronome;
        Order = data.order;
        IsPremium = data.isPremium;
        IsDeleted = data.isDeleted;
        Speed = data.speed;
    }

    string BestPerfectRatioKey {
        get {
            // For Id 7 this is "kit_7_hits", so kits with the same Id share their stored values.
            return "kit_" + Id + "_hits";
        }
    }

    public float BestPerfectRatio {
        set {
            PlayerPrefs.SetFloat(BestPerfectRatioKey, value);
        }
        get {
            // Reads 0 when nothing has been stored for this kit yet.
            return PlayerPrefs.GetFloat(BestPerfectRatioKey);
        }
    }

    string HighestScoreKey {
        get {
            return "kit_" + Id + "_record";
        }
    }

    public int HighestScore {
        set {
            PlayerPrefs.SetInt(HighestScoreKey, value);
        }
        get {
            return PlayerPrefs.GetInt(HighestScoreKey);
        }
    }

    string IsPurchasedLocalKey {
        get {
            return "kit_" + Id + "_purchased";
        }
    }

    public bool IsPurchasedLocal {
        set {
            PlayerPrefs.SetInt(IsPurchasedLocalKey, value ? 1 : 0);
        }
        get {
            // Stored as 1 or 0; an unset key reads 0, meaning not purchased.
            return PlayerPrefs.GetInt(IsPurchasedLocalKey) != 0;
        }
    }

    public bool IsLocked {
        get {
            // A kit is open if it costs nothing or if either the remote flag or the local
            // PlayerPrefs flag marks it as bought.
            return !Free && !IsPurchasedRemote && !IsPurchasedLocal;
        }
    }

    public int Stars {
        get {
            // Maps the best ratio to 0-5 stars, e.g. 0.55 gives 2.75, which rounds to 3; Lerp
            // clamps ratios outside 0-1.
            return Mathf.RoundToInt(Mathf.Lerp(0, 5, BestPerfectRatio));
        }
    }

    public bool IsDownloaded {
        get {
            if (IsStoredInStreamingAssets) {
                return true;
            }

            return File.Exists(AssetBundlePath);
        }
    }

    public string DataPath {
        get {
            if (IsStoredInStreamingAssets) {
                return Application.streamingAssetsPath + "/Kits";
            }

            return Application.persistentDataPath + "/Kits";
        }
    }

    public string AssetBundlePath {
        get {
            if (IsStoredInStreamingAssets) {
                string platformFolder = Application.platform == RuntimePlatform.Android ? "android" : "ios";
                // Any platform other than Android uses the ios bundle. Name "rock" on Android
                // gives streamingAssets/Kits/rock/android.kit, while a downloaded kit with Id 12
                // gives persistentDataPath/Kits/12.kit.
                return DataPath + "/" + Name + "/" + platformFolder + ".kit";
            }
            return DataPath + "/" + Id  + ".kit";
        }
    }

    public string AssetBundleName {
        get {
            if (IsStoredInStreamingAssets) {
                // Must equal the loaded bundle's name, because LoadAssetBundleFromCache matches on
                // it.
                return Name + ".kit";
            }
            return Id + ".kit";
        }
    }

    public AssetBundle AssetBundle {
        get {
            return assetBundle;
        }
    }

    public bool Free {
        get {
            return Price == 0;
        }
    }

    /// <summary>
    /// Returns the loaded bundle whose name equals AssetBundleName, or null, so the same bundle is
    /// not opened a second time.
    /// </summary>
    AssetBundle LoadAssetBundleFromCache() {
        string assetBundleName = AssetBundleName;

        var loaded = AssetBundle.GetAllLoadedAssetBundles();

        Debug.Log(loaded.Count() + " ASSET BUNDLES LOADED.");

        foreach (var b in loaded) {
            Debug.Log("BUNDLE NAME = " + b.name);
        }

        return loaded.FirstOrDefault(bundle => bundle.name == assetBundleName);
    }

    public void LoadAssetBundle() {
        assetBundle = LoadAssetBundleFromCache();
        // Stops if the file is absent, leaving assetBundle null, or if a loaded bundle was found.
        if (!IsDownloaded || assetBundle != null) {
            return;
        }

        Debug.Log("WILL LOAD " + AssetBundlePath);
        assetBundle = AssetBundle.LoadFromFile(AssetBundlePath);
        Debug.Log("LOADED ASSET BUNDLE FROM FILE = " + assetBundle.name);
    }

    public IEnumerator LoadAssetBundleAsync() {
        assetBundle = LoadAssetBundleFromCache();
        if (!IsDownloaded || assetBundle != null) {
            yield break;
        }

        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(AssetBundlePath);

        yield return request;

        assetBundle = request.assetBundle;
    }

    public static Kit LoadFromStreamingAssets(string kitName) {
        // A temporary kit with only Name set locates and opens the streaming bundle. The returned
        // kit is built from the JSON inside it, with its name forced to kitName.
        Kit kit = new Kit();
        kit.Name = kitName;
        kit.IsStoredInStreamingAssets = true;
        kit.LoadAssetBundle();
        TextAsset jsonAsset = kit.assetBundle.LoadAsset("json") as TextAsset;
        KitData json = JsonUtility.FromJson<KitData>(jsonAsset.text);
        json.name = kitName;
        Kit streamingKit = new Kit(json);
        streamingKit.IsStoredInStreamingAssets = true;
        // The returned kit holds no bundle, so it must load it again before use.
        kit.UnloadAssetBundle();
        return streamingKit;
    }

    public IEnumerator LoadMusicAsync(MusicLayer layer, LoadMusicDone onDone, LoadMusicUpdate onUpdate = null) {
        // Makes sure the bundle is open before asking it for the clip named "back" or "front".
        yield return LoadAssetBundleAsync();
        string name = layer == MusicLayer.Back ? "back" : "front";
        AssetBundleRequest request = assetBundle.LoadAssetAsync<AudioClip>(name);

        // When a callback is given, it receives the request's progress once per frame until the
        // load finishes. Without one, the following yield simply waits for the request.
        if(onUpdate != null) {
            while(!request.isDone) {
                onUpdate(request.progress);
                yield return null;
            }
        }

        yield return request;
        // onDone receives null if the asset is missing or is not an AudioClip.
        onDone(request.asset as AudioClip);
    }

    public void UnloadAssetBundle() {
        if (assetBundle != null) {
            // Passing false releases the bundle but keeps assets already loaded from it, such as
            // clips and text.
            assetBundle.Unload(false);
        }

        assetBundle = null;
    }

    public LevelData LoadLevelData(bool autoGenerateCoins = true) {
        LoadAssetBundle();

        TextAsset jsonAsset = assetBundle.LoadAsset<TextAsset>("json");
        LevelData json = JsonUtility.FromJson<LevelData>(jsonAsset.text);

        // Coins are added only for non-subscribers and before timing, so they get times and are
        // sorted along with the regular tiles.
        if (autoGenerateCoins && !IAPManager.Instance.IsSubscribed) {
            GenerateCoins(json.tiles);
        }

        json.tiles.ForEach(x => x.CalculateTime(BPM));
        json.tiles = json.tiles.OrderBy(x => x.time).ToList();
        return json;
    }

    void GenerateCoins(List<TileData> data) {
        // Makes Coins attempts to place a coin. Each coin gets a random beat between the beats of
        // the first and last tiles in list order, truncated to an int. It then tries up to 10
        // random columns at position 0. A coin whose attempts all fail is dropped, so fewer than
        // Coins may be added.
        int count = Coins;
        int minBeat = data.First().beat;
        int maxBeat = data.Last().beat;
        List<TileData> newData = new List<TileData>();
        int maxAttempts = 10;
        for(int i = 0; i < count; i++) {
            TileData generated = null;
            int beat = (int) Mathf.Lerp(minBeat, maxBeat, UnityEngine.Random.value);

            // Only the column changes between attempts; the beat stays fixed.
            for(int attempt = 0; generated == null && attempt < maxAttempts; attempt++) {
                int position = 0;
                // The int overload excludes the upper bound, so the column is 0, 1 or 2.
                int column = UnityEngine.Random.Range(0, 3);
                if(FindTileData(data, beat, column, position) == null &&
                    CanPlaceCoinAt(data, newData, beat, position)) {
                        generated = new TileData {
                            isCoin = true,
                            position = position,
                            column = column,
                            beat = beat,
                        };
                        newData.Add(generated);
                    }
            }
        }
        // New coins are appended after the loop, so placement checks see the original tiles
        // through data and earlier coins through newData.
        data.AddRange(newData);
    }

    /// <summary>
    /// Allows a coin only if no coin already shares its beat and position and at most one tile in
    /// any column does; e.g. two tiles at beat 8, position 0 block a coin there.
    /// </summary>
    public bool CanPlaceCoinAt(List<TileData> tiles, List<TileData> coins, int beat, int pos) {
        int alreadyCount = coins.Count(x => x.beat == beat && x.position == pos);
        if (alreadyCount > 0) return false;

        int tileCount = tiles.Count(x => x.beat == beat && x.position == pos);
        return tileCount <= 1;
    }

    public TileData FindTileData(List<TileData> data, int beat, int column, int position) {
        return data.Find(x => x.beat == beat && x.column == column && x.position == position);
    }

    public void DeletePersistentData() {
        // Removes the file at AssetBundlePath if one exists and does nothing otherwise.
        if (File.Exists(AssetBundlePath)) {
            File.Delete(AssetBundlePath);
        }
    }
}
