/*
 * Counts frames over each second of accumulated frame time and draws the last count as a bold
 * label, in development builds only.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
    private int fps;
    private int frames = 0;
    private float time = 0;

    void Awake () {
        if (!Debug.isDebugBuild) {
            Destroy(this);
        }
    }

    void Update () {
        frames += 1;
        time += Time.deltaTime;

        // The shown value is the count from the finished window: about one second of 60 frames
        // shows about 60.
        if (time >= 1) {
            fps = frames;
            frames = 0;
            time = 0;
        }
    }

    void OnGUI() {
        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.fontSize = 18;
        style.fontStyle = FontStyle.Bold;
        GUILayout.Label("FPS: " + fps, style);
	}
}
