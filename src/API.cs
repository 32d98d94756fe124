/*
 * Wraps the game's backend calls as Unity coroutines built on APIBase's BaseWWW helpers. Each
 * method builds a URL from API_BASE_URL, adds form fields, query parameters, headers or a raw
 * body, and passes the result and error callbacks through. Nothing is sent until the caller runs
 * the returned IEnumerator, for example with StartCoroutine. The picture update runs in three
 * steps: it fetches a storage credential, uploads a JPEG to the signed URL, then saves the storage
 * path on the account. Registration registers, logs in, and can then upload a picture under the
 * new account's token.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
using System.Linq;

public class API : APIBase
{
	public static IEnumerator FacebookLoginWithToken(string token, Action<APITokenResult> result = null, Action<APIError> error = null)
	{
		string url = string.Empty;

		// Debug builds log in against a separate host from release builds. The token travels as
		// the access_token query parameter.
		if (Debug.isDebugBuild) {
			url = "https://next.api.game-backend.example/auth/facebook-token/callback";
		}
		else {
			url = "https://api.game-backend.example/auth/facebook-token/callback";
		}
			
		return BaseWWW<APITokenResult>(url, null, null, 
			new Dictionary<string, List<string>>() {
				{ "access_token", new List<string>() { token } }
			}, 
			false, false, result, error
		);
	}

	/// <summary>
	/// If fetching the credential fails, the error lambda reports false and uploadPath stays null,
	/// so the guard below ends the coroutine before any upload.
	/// </summary>
	public static IEnumerator UpdatePicture(Texture2D texture, Action<bool> result) 
	{ 
		PictureUpdateUrlResponse uploadPath = null;
		yield return GetPictureUpdateUrl (response => {
			uploadPath = response;
		}, err => {
			result(false);
		});

		// This guard also stops the coroutine when the credential call succeeds with a null
		// response. In that case result is never invoked.
		if (uploadPath == null) { yield break; }

		yield return UpdatePicture(uploadPath, texture, result);
	}

	/// <summary>
	/// Runs only after a credential exists. The file goes to the signed URL first, and only then is
	/// its storage path written to the account.
	/// </summary>
	static IEnumerator UpdatePicture(PictureUpdateUrlResponse updateData, Texture2D texture, Action<bool> result)
	{
		var headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "image/jpeg");

		bool uploaded = false;
		// The texture is shrunk with ResizeAsRect(100) before JPEG encoding, which matches the
		// image/jpeg header set above.
		var bytes = texture.ResizeAsRect(100).EncodeToJPG();
		yield return SendS3File(updateData.signedUrl, bytes, headers, success => { uploaded = success; });

		if (!uploaded) 
		{
			result(false);
			yield break; 
		}

		// This request carries the app token in the query string instead of going through
		// BaseWWW's auth handling.
		var url = API_BASE_URL + "/accounts/me/edit?access_token=" + getAppToken();
		// The saved imageUrl is the credential's path, not the signed upload URL.
		var content = JsonUtility.ToJson(new UpdatePicturePayload() 
			{
				imageUrl = updateData.path
			}
		);

		var request = UnityWebRequest.Put(url, content);
	    request.SetRequestHeader("Content-Type", "application/json");

	    yield return request.SendWebRequest();

	    // Only status 200 counts as success, so any other code, including other 2xx codes, reports
	    // false. The request is disposed after the callback runs.
	    result (request.responseCode == 200);
	    request.Dispose ();
	}

	static IEnumerator GetPictureUpdateUrl(Action<PictureUpdateUrlResponse> result, Action<APIError> error = null)
	{
		var url = API_BASE_URL + "/storage-credential/user-profile";

		return BaseWWW<PictureUpdateUrlResponse>(url, null, null, null, 
			auth: true,
			retry: false,
			result: result,
			error: error
		);
	}

	/// <summary>
	/// Marked Serializable so that JsonUtility writes its public imageUrl field.
	/// </summary>
	[Serializable]
	private class UpdatePicturePayload
	{
		public string imageUrl;
	}

	public static IEnumerator Register(string name, string email, string password, Texture2D picture, Action<RegistrationResult> result, Action<APIError> error = null)
	{
		var url = API_BASE_URL + "/accounts/register";
		var form = new APIRequestForm();
		form.AddField ("name", name);
		form.AddField ("email", email);
		form.AddField ("password", password);

		APIError apiError = null;
		bool success = false;
		// The response value is ignored. Success means only that the result callback fired.
		yield return BaseWWW<bool>(url, form, null, null,
			auth: true, 
			retry: false,
			result: _ => { success = true; },
			error: e => { apiError = e; });

		// The error callback may receive null when neither callback fired.
		if (apiError != null || !success) {
			if (error != null) {
				error (apiError);
			}
			yield break;
		}

		string token = string.Empty;
		// Reset to true so that the login error lambda can turn it off.
		success = true;

		Analytics.AccountCreated();

		// The login result's id becomes the token used for the picture upload.
		yield return LoginWithEmail (email, password, res => {
			token = res.id;
		}, err => {
			success = false;
		});

		// With no picture, or when the login failed, the caller gets RegistrationResult(false) and
		// no upload is attempted.
		if (picture == null || !success) {
			result (new RegistrationResult(false));
			yield break;
		}

		// The stored app token is swapped to the new account's token, because the upload reads
		// getAppToken. The callback puts the old token back before reporting, on every path that
		// calls result.
		var oldToken = getAppToken ();
		saveAppToken (token);
		yield return UpdatePicture (picture, ok => {
			saveAppToken (oldToken);
			result (new RegistrationResult(ok));
		});
	}


	public static IEnumerator SendScore(int kitId, int score, float hits)
	{
		var url = API_BASE_URL + "/accounts/me/scores";
		Debug.Log("SEND SCORE");
		var form = new APIRequestForm ();
		form.AddField("kitId", kitId);
		form.AddField("score", score);
		form.AddField("hits", hits);

		// Uses the enqueueing variant with no callbacks, so the caller never learns whether the
		// score was accepted.
		return APIBase.BaseWWWEnqueue(url, form, null, null, auth: true);
	}

	public static IEnumerator LoginWithEmail (string email, string password, Action<EmailLoginResult> result = null, Action<APIError> error = null) {
		var url = API_BASE_URL + "/accounts/login";

		var form = new APIRequestForm ();
		form.AddField ("email", email);
		form.AddField ("password", password);

		return BaseWWW<EmailLoginResult>(url, form, null, null, 
			auth: true, 
			retry: false, 
			result: result, 
			error: error
		);
	}

    #region <----------- LOAD API ----------->
	public static IEnumerator GetKitsList(long timestamp, Action<GetKitsData> result, Action<APIError> error = null)
	{
        #region <----------- URL ----------->
		var url = API_BASE_URL+"/fetch";
        #endregion

		Debug.Log("DOWNLOADING KITS WITH TIMESTAMP: " + timestamp);
        #region <----------- PARAM+CONFIG ----------->
		yield return BaseWWW<KitsListResult>(url, null, null, new Dictionary<string, List<string>>() {
				{ "timestamp", new List<string>() { timestamp.ToString() } }
			},
			auth: true,
			retry: false, 
			result: (res) => 
				{
					// Each raw kit is wrapped in a Kit and flagged IsPurchasedRemote when its id
					// is in res.purchases, then sorted by Order. For example, kits with ids 3 and
					// 7 and purchases [7] leave only kit 7 flagged. ToArray materialises the
					// sorted sequence once.
					var kits = res.kits
						.Select( x => new Kit (x) { IsPurchasedRemote = res.purchases.Contains(x.id) } )
						.OrderBy (x => x.Order);
					
					// The server's timestamp is passed back so that the caller can send it with
					// its next fetch.
					result(new GetKitsData (){ 
						kits = kits.ToArray(),
						timestamp = res.timestamp
					});
				}, 
			error: error
		);
        #endregion
	}
    #endregion

	public static IEnumerator PatchUserCoins(int coins, Action<UserData> result = null, Action<APIError> error = null)
	{
		var url = API_BASE_URL+"/accounts/me/coins";
		// Both the user id "me" and the coin count go as query parameters. No form body is sent.
		return BaseWWW<UserData>(url, null, null, new Dictionary<string, List<string>>() {
				{ "id", new List<string>() { "me" } },
				{ "coins", new List<string>() { coins.ToString() } }
			},
			auth: true,
			retry: false, 
			result: result, 
			error: error
		);
	}

	public static IEnumerator PostForgotPassword(string email, Action<bool> result = null, Action<APIError> error = null) {
		var url = API_BASE_URL + "/accounts/reset";

		var form = new APIRequestForm ();
		form.AddField ("email", email);

		return BaseWWW<bool>(url, form, null, null, 
			auth: true, 
			retry: false, 
			result: result, 
			error: error
		);
	}

	public static IEnumerator GetUserData(Action<UserData> result = null, Action<APIError> error = null)
	{
		var url = API_BASE_URL+"/accounts/me";
			
		return BaseWWW<UserData>(url, null, null, new Dictionary<string, List<string>>() {
				{ "id", new List<string>() { "me" } }
			}, 
			auth: true, 
			retry: false, 
			result: result, 
			error: error
		);
	}

	public static IEnumerator GetPurchasesList(string timestamp = "", Action<PurchaseListData> result = null, Action<APIError> error = null)
	{
		var url = API_BASE_URL+"/accounts/me/purchases/list";

		// The timestamp parameter is sent even when it is the default empty string.
		return BaseWWW<PurchaseListData>(url, null, null, new Dictionary<string, List<string>>() 
			{
				{ "id", new List<string>() { "me" } },
				{ "timestamp", new List<string>() { timestamp } }
			}, 
			auth: true, 
			retry: false, 
			result: result, 
			error: error
		);
	}

	public static IEnumerator PostPurchase(int kitId, Action<PurchaseData> result = null, Action<APIError> error = null)
	{
		var url = API_BASE_URL + "/accounts/me/purchases";

		var form = new APIRequestForm ();
		form.AddField ("kitId", kitId);

		return BaseWWW<PurchaseData>(url, form, null, new Dictionary<string, List<string>>() 
			{
				{ "id", new List<string>() { "me" } }
			},
			auth: true,
			retry: false,
			result: result,
			error: error
		);
	}

	public static IEnumerator GetFriendsRanking(int kitId, Action<RankingData> result, Action<APIError> error = null)
	{
		var url = API_BASE_URL + "/kits/" + kitId + "/scores/friends";

		return BaseWWW<RankingData>(url, null, null, null, 
			auth: true, 
			retry: false, 
			result: result, 
			error: error
		);
	}

	public static IEnumerator GetGlobalRanking(int kitId, Action<RankingData> result, Action<APIError> error = null)
	{
		var url = API_BASE_URL + "/kits/" + kitId + "/scores";

		return BaseWWW<RankingData>(url, null, null, null,
			auth: true,
			retry: false,
			result: result,
			error: error
		);
	}

	/// <summary>
	/// The caller supplies a JSON string. It is sent as UTF-8 bytes in the raw body with a JSON
	/// content type.
	/// </summary>
	public static IEnumerator PostIAPAndroidPurchase(string body, Action<UserData> result, Action<APIError> error = null)
	{
		var url = API_BASE_URL + "/in-app-purchases/by/google";

		Dictionary<string, string> headers = new Dictionary<string, string> ();
		headers.Add ("Content-Type", "application/json");

		byte[] bodyRaw = Encoding.UTF8.GetBytes (body);

		return BaseWWW<UserData>(url, null, headers, null, 
			auth: true, 
			retry: false, 
			result: result, 
			error: error,
			bodyRaw: bodyRaw
		);
	}

	public static string URL()
	{
		return API_BASE_URL+"/api/";
	}
}
/// <summary>
/// Matches error bodies that nest the error object under an "error" key.
/// </summary>
[Serializable]
public class WrapperAPIError {
	public APIError error;
}

[Serializable]
public class APIError {
	public int statusCode;
	public string name;
	public string message;
	public string code;

}
