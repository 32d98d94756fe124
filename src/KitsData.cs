/*
 * Serializable record of a timestamp and a list of kits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class KitsData {
	[SerializeField]
	public long Timestamp;

	[SerializeField]
	public List<Kit> Kits = new List<Kit>();
}
