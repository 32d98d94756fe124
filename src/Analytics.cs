/*
 * Sends named gameplay and account events to Firebase Analytics. Every event is written to the
 * Unity console, but only non-debug builds forward it. Boolean values are sent as integer
 * parameters of 1 or 0.
 */
using Firebase.Analytics;
using UnityEngine;

public static class Analytics {

	public static void KitStart(Kit kit) {
		LogEvent("kit_start", new Parameter("kit_name", kit.Name));
	}

	/// <summary>
	/// A successful kit with 3 stars that was not continued logs success=1 and continue=0, along
	/// with the counts as given.
	/// </summary>
	public static void KitEnd(Kit kit, bool success, int stars, int coins, int hits, bool continuing, int specials) {
		LogEvent("kit_end", 
			new Parameter("kit_name", kit.Name),
			new Parameter("success", (success) ? 1 : 0),
			new Parameter("stars", stars),
			new Parameter("coins", coins),
			new Parameter("hits", hits),
			new Parameter("continue", (continuing) ? 1 : 0),
			new Parameter("specials", specials));
	}

	public static void KitCancel(Kit kit) {
		LogEvent("kit_cancel", new Parameter("kit_name", kit.Name));
	}

	public static void KitBuyed(Kit kit) {
		LogEvent("kit_buyed", new Parameter("kit_name", kit.Name));
	}

	public static void DoubleCoins(Kit kit, int coins)
	{
		LogEvent("double_coins", 
			new Parameter("kit_name", kit.Name),
			new Parameter("coins", coins)
		);
	}

	public static void GameCalibrate() {
		LogEvent("game_calibrate");
	}

	public static void LoginWithFacebook() {
		LogEvent("login_with_facebook");
	}

	public static void LoginWithEmail() {
		LogEvent("login_with_mail");
	}

	public static void AccountCreated() {
		LogEvent("account_created");
	}

	public static void Logout() {
		LogEvent("logout");
	}

    private static void LogEvent(string name, params Parameter[] parameters) {
		Debug.Log("ANALYTICS: " + name);
		// Debug builds stop here, so test play never reaches Firebase.
		if(Debug.isDebugBuild){return;}
		 FirebaseAnalytics.LogEvent(name, parameters);
	}
}
