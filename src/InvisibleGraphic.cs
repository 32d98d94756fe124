/*
 * A UI Graphic that builds an empty mesh and skips dirty marking, so it draws nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvisibleGraphic : Graphic {
    public override void SetMaterialDirty() { return ; }
    public override void SetVerticesDirty() { return ; }

    protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();
    }
}
