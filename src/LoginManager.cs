/*
 * Persistent singleton for login state. A user counts as logged in while an app token is stored;
 * Logout clears the token, logs the event and calls onLogout.
 */
using System;
using UnityEngine;

public class LoginManager : MonoBehaviour
{
	public static LoginManager Instance;

	public Action onLogout;

	public bool IsLoggedIn {
		get { return APIBase.getAppToken() != null; }
	}

	void Awake()
	{
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Logout()
	{
		APIBase.saveAppToken(null);
		Analytics.Logout();
		if (onLogout != null) {
			onLogout();
		}
	}
}
