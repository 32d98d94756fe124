/*
 * Opens the Android share sheet for a fixed JPEG. It builds an ACTION_SEND intent through the Java
 * bridge and starts it from Unity's current activity, so it depends on Android classes.
 */
using UnityEngine;

public class Share : MonoBehaviour {
	public void ShareImg(){
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		// Each intent builder call returns a new Java reference to the intent, and that reference
		// is disposed at once to free the handle.
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND")).Dispose();

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse","file:///assets/Resources/sprites/noLoadKit.jpg"); //path da imagem
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject).Dispose();
		intentObject.Call<AndroidJavaObject>("setType", "image/jpeg").Dispose();

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

		currentActivity.Call("startActivity", intentObject);

		currentActivity.Dispose();
		unity.Dispose();
		uriObject.Dispose();
		uriClass.Dispose();
		intentObject.Dispose();
		intentClass.Dispose();
	}
}
