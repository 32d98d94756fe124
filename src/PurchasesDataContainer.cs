/*
 * Keeps the purchased kit ids in a PurchasesData record that SaveGameFree saves encrypted, as a
 * single instance that survives scene loads. Start loads the saved record, or a new one if none
 * exists. When an app token is present, it asks the API for purchases since the stored timestamp,
 * merges them and saves. AddPurchase changes only memory; Save writes to disk.
 */
using System.Text;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Encoders;
using BayatGames.SaveGameFree.Serializers;
using UnityEngine;

public class PurchasesDataContainer : MonoBehaviour {
	public static PurchasesDataContainer Instance;

	public string PathIdentifier;
	public string EncodePassword;
	public SaveGamePath SavePath;

	[HideInInspector]
	public PurchasesData Data;

	public ISaveGameSerializer Serializer = SaveGame.Serializer;
	public ISaveGameEncoder Encoder = SaveGame.Encoder;
	public Encoding Encoding = SaveGame.DefaultEncoding;

	public void Start() {
		if (Instance != null) {
			Destroy(this.gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(this.gameObject);
		Load();
	}

	public void AddPurchase(int kitId) {
		// Ids are stored under their decimal string form, so 12 goes under key "12"; a repeat is
		// ignored because Add would throw on an existing key.
		if (Data.KitsPurchased.ContainsKey(kitId + string.Empty)) return;
		Data.KitsPurchased.Add(kitId + string.Empty, kitId);
	}

	public bool HasPurchasedKit(int kitId) {
		return Data.KitsPurchased.ContainsKey(kitId + string.Empty);
	}

    [ContextMenu("Clear Data")]
	public void ClearData() {
		Data.KitsPurchased.Clear();
		Data.Timestamp = "0";
        Save();
	}

    [ContextMenu("Save Data")]
	public void Save() {
		SaveGame.Save<PurchasesData>(PathIdentifier, Data, true, EncodePassword, Serializer, Encoder, Encoding, SavePath);
	}

    [ContextMenu("Load Data")]
	public void Load() {
		Data = SaveGame.Load(PathIdentifier, new PurchasesData(), true, EncodePassword, Serializer, Encoder, Encoding, SavePath);
        if (APIBase.getAppToken() != null) {
            UpdateLocalPurchases();
        }
	}

    public void UpdateLocalPurchases() {
        StartCoroutine(API.GetPurchasesList(Data.Timestamp, (data) => {
			if (data.result != null) {
				foreach (var purchase in data.result) {
					AddPurchase(purchase.kitId);
				}
			}
			// The server timestamp replaces the local one even when no purchases came back, and
			// the merged record is saved at once.
			Data.Timestamp = data.timestamp + string.Empty;
			Save();
        }));
    }
}
