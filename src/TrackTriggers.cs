using UnityEngine;

public class TrackTriggers : MonoBehaviour
{
    /// <summary>
    /// Y and Z are forced to 1, replacing any scale set in the scene.
    /// </summary>
    void Start()
    {
        // Scale triggers when using one column only track
        transform.localScale = new Vector3(PadsManager.Instance.padScale, 1, 1);
    }
}
