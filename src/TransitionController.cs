/*
 * Starts a scene change by spawning the transition canvas prefab, keeping it alive across the load
 * and handing it the scene name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionController : MonoBehaviour
{
    public GameObject TransitionCanvasPrefab;

    public void LoadScene(string scene)
    {
        if(TransitionCanvasPrefab == null)
        {
            DebugController.LogError("No Transition Canvas Prefab assined, please rectify");
            return;
        }

        GameObject instance = Instantiate(TransitionCanvasPrefab);
        // Without this, the scene change would destroy the canvas and its coroutine, and
        // FinishLoad would never run.
        DontDestroyOnLoad(instance);

        TransitionCanvasController transitionCanvasController = instance.GetComponent<TransitionCanvasController>();
        transitionCanvasController.LoadScene(scene);
    }
}
