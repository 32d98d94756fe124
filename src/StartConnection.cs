/*
 * A component whose Start and Update are both empty.
 */
using UnityEngine;
using GoogleMobileAds.Api;
public class StartConnection : MonoBehaviour {
    void Start () {
    }
	
	
	void Update () {
	}
}
