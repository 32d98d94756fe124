/*
 * Lists the stored kits as cards and refreshes them from the server. Start builds cards from local
 * data at once. SyncKits then asks for the kits changed since the stored timestamp, merges each
 * one into KitsDataContainer, saves the new timestamp and rebuilds the cards.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class KitCardsController : MonoBehaviour
{
	public static KitCardsController Instance;

	public KitCard cardPrefab;
	public Transform container;
	public bool ForceKitDownload;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		ShowCards();
		StartCoroutine(SyncKits());
	}

	void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}

	void ShowCards()
	{
		for (int i = container.childCount - 1; i >= 0; i--) {
			Destroy(container.GetChild(i).gameObject);
		}

		foreach (var kit in KitsDataContainer.Instance.Data.Kits.OrderBy(x => x.Order)) {
			KitCard card = Instantiate(cardPrefab);
			card.name = "Kit " + kit.Name;
			card.transform.SetParent(container, false);
			card.kit = kit;
		}
	}

	IEnumerator SyncKits()
	{
		var data = KitsDataContainer.Instance.Data;
		long timestamp = data.Timestamp;
		GetKitsData result = null;

		yield return API.GetKitsList(timestamp, res => { result = res; });

		// A failed request leaves result null, and the stored timestamp stays unchanged, so the
		// next start asks again from it.
		if (result == null) {
			yield break;
		}

		foreach (var kit in result.kits) {
			// A stored timestamp of 0 marks the first sync, and ProcessKit gets that as its flag.
			KitsDataContainer.Instance.ProcessKit(kit, timestamp == 0);
		}
		data.Timestamp = result.timestamp;
		KitsDataContainer.Instance.Save();

		// A tapped card keeps its kit loading: the cards are built again once it is done.
		while (LoadingController.Instance.IsLoading) {
			yield return null;
		}
		ShowCards();
	}
}
