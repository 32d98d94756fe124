/*
 * Resizes a GridLayoutGroup's cells and its children to the canvas width, relative to the
 * CanvasScaler's reference resolution. Awake caches the original cell size, so repeated
 * UpdateScales calls scale from that size instead of compounding.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class GridLayoutScaler : MonoBehaviour
{
    public GridLayoutGroup GridLayoutGroup
    {
        get
        {
            return grid;
        }
    }

    GridLayoutGroup grid;
    CanvasScaler canvasScaler;

    public int childLevel;
    Vector2 cellSize;
    public float scaleUpMultiplier = 0.95f;
    public float scaleDownMultiplier = 1.05f;
    public bool scalesOnStart = true;

    void Awake()
    {
        canvasScaler = GetComponentInParent<CanvasScaler>();
        grid = GetComponent<GridLayoutGroup>();
        cellSize = grid.cellSize;
    }

    void Start()
    {
        if(scalesOnStart)
            UpdateScales();
    }

    public void UpdateScales()
    {
        RectTransform canvasRect = (RectTransform) canvasScaler.transform;
        float canvasSizeProportion = canvasRect.sizeDelta.x / canvasScaler.referenceResolution.x;
        Vector2 newCellSize = cellSize * canvasSizeProportion;
        grid.cellSize = newCellSize;

        // For example, a 540-wide canvas with a 1080 reference gives proportion 0.5, so cells
        // halve. Scale = 1 + (0.5 − 1) × 1.05 = 0.475.
        float multiplier = canvasSizeProportion >= 1 ? scaleUpMultiplier : scaleDownMultiplier;

        float scale = 1f + ((canvasSizeProportion - 1f) * multiplier);

        for (int i = 0; i < transform.childCount; i++)
        {
            SetChildScale(transform.GetChild(i), scale);
        }
    }

    /// <summary>
    /// Descends childLevel times through first children, so each chain must be at least that deep.
    /// A childLevel of 0 scales the direct child.
    /// </summary>
    void SetChildScale(Transform child, float scale)
    {
        Transform at = child;
        for (int i = 0; i < childLevel; i++)
        {
            at = at.GetChild(0);
        }

        at.localScale = Vector3.one * scale;
    }

}
