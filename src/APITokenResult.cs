/*
 * Serializable data holder for a token result: id, ttl and userId.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class APITokenResult
{
	public string id;
	public int ttl;
	public string userId;
}
