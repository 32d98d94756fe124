/*
 * Serializable kit-list reply: kits, purchased kit ids and a timestamp.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class KitsListResult
{
	public List<KitData> kits;
	public List<int> purchases;
	public long timestamp;
}
