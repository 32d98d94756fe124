/*
 * Serializable shapes for purchase data: a string-to-int map with a string timestamp, and a list
 * of kit-id and id pairs with a numeric timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PurchasesData {
	[SerializeField]
	public Dictionary<string, int> KitsPurchased = new Dictionary<string, int>();

	[SerializeField]
	public string Timestamp = "0";
}

[System.Serializable]
public class PurchaseListData {
	public List<PurchaseListItemData> result;
	public long timestamp;
}

[System.Serializable]
public class PurchaseListItemData {
	public int kitId;
	public string id;
}
