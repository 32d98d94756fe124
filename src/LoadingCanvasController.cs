/*
 * Cancel button handler that forwards to LoadingController's cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingCanvasController : MonoBehaviour {
    public Text text;
    public GameObject cancelButton;

    public void CancelLoading() {
        LoadingController.Instance.Cancel();
    }
}
