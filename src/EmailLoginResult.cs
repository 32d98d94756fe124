/*
 * Serializable email login result. LoginController stores its id as the app token.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EmailLoginResult
{
	public string id;
	public int ttl;
	public string userId;
}
