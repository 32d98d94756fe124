/*
 * Turns the required ContentSizeFitter on for one frame so it resizes the object, then off again
 * until UpdateSize is called.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ContentSizeFitter))]
public class ContentFitter : MonoBehaviour {
    private ContentSizeFitter fitter;

    // Use this for initialization
    void Awake () {
        fitter = GetComponent<ContentSizeFitter>();
    }

    void Start() {
        UpdateSize();
    }

    public void UpdateSize() {
        StartCoroutine(UpdateSizeOnFrame());
    }

    IEnumerator UpdateSizeOnFrame() {
        fitter.enabled = true;
        yield return new WaitForEndOfFrame();
        fitter.enabled = false;
    }
}
