/*
 * Keeps a static reference to this object's camera, plus the world-space rectangle computed at
 * Awake, exposed as origin, width and height. The instance getter falls back to a scene search
 * when nothing is stored.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraController : MonoBehaviour {
    private static CameraController _instance;

    public static Camera MainCamera {
        get { return Instance.Camera; }
    }

    public static CameraController Instance {
        get { return _instance ?? FindObjectOfType<CameraController>(); }
        set { _instance = value; }
    }

    private Camera camera;
    private Rect _cameraRect;

	public Camera Camera {
		get { return camera; }
	}

    public Vector2 Origin {
        get { return Rect.min; }
    }

    public Rect Rect {
        get { return _cameraRect; }
    }

    public float Width {
        get { return Rect.width; }
    }

    public float Height {
        get { return Rect.height; }
    }

    private void Awake() {
        Instance = this;
        camera = GetComponent<Camera>();

        _cameraRect = GetScreenBounds(transform);
    }

    public Rect GetScreenBounds(Transform transform) {
        var screenPosition = new Vector2(0, 0);
        // Viewport (0,0) is the bottom-left corner, and doubling its distance from zero gives the
        // size of a view centred on the world origin: a corner at (-5,-3) gives a 10 by 6 rect
        // starting there.
        var worldPosition = camera.ViewportToWorldPoint(screenPosition);

        return new Rect(worldPosition.x, worldPosition.y, Mathf.Abs(worldPosition.x * 2), Mathf.Abs(worldPosition.y * 2));
    }

    void OnDestroy() {
        if (Instance == this) Instance = null;
    }
}
