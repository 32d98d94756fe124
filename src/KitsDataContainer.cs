/*
 * Holds the saved kit list in the first surviving instance, which loads it on Start. SaveGame
 * stores and reads it with the configured identifier, password, serializer, encoder and path.
 * ProcessKit merges incoming kits into the list by id, and the list is written only by Save.
 */
using System.Text;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Encoders;
using BayatGames.SaveGameFree.Serializers;
using UnityEngine;

public class KitsDataContainer : MonoBehaviour {
	public static KitsDataContainer Instance;

	public string PathIdentifier;
	public string EncodePassword;
	public SaveGamePath SavePath;
	public KitsData Data;

	public ISaveGameSerializer Serializer = SaveGame.Serializer;
	public ISaveGameEncoder Encoder = SaveGame.Encoder;
	public Encoding Encoding = SaveGame.DefaultEncoding;

	public void Start() {
		// A later copy destroys its own GameObject, so the first instance and its loaded data
		// remain.
		if (Instance != null) {
			Destroy(this.gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(this.gameObject);
		Load();
	}

	public void ProcessKit(Kit kit, bool firstDownload) {
		// On a first download, kits are appended without an id lookup, and kits flagged for
		// deletion are skipped.
		if (firstDownload) {
			if (kit.ShouldDelete) return;
			Data.Kits.Add(kit);
			return;
		}

		int currentIndex = SearchKitIndexById(kit.Id);

		if (kit.ShouldDelete && currentIndex != -1) {
			Data.Kits.RemoveAt(currentIndex);
			return;
		}

		if (kit.ShouldDelete) return;

		// Otherwise an existing id is replaced in place and an unknown id is appended. For
		// example, id 5 found at index 2 is overwritten at index 2.
		if (currentIndex == -1) {
			Data.Kits.Add(kit);
		} else {
			Data.Kits[currentIndex] = kit;
		}
	}

	public int SearchKitIndexById(int kitId) {
		for (int i = 0; i < Data.Kits.Count; i++) {
			if (Data.Kits[i].Id == kitId) return i;
		}
		return -1;
	}

    [ContextMenu("Clear Data")]
	public void ClearData() {
		Data.Kits.Clear();
		Data.Timestamp = 0L;
	}

    [ContextMenu("Save Data")]
	public void Save() {
		SaveGame.Save<KitsData>(PathIdentifier, Data, true, EncodePassword, Serializer, Encoder, Encoding, SavePath);
	}

    [ContextMenu("Load Data")]
	public void Load() {
		Data = SaveGame.Load(PathIdentifier, new KitsData(), true, EncodePassword, Serializer, Encoder, Encoding, SavePath);
	}
}
