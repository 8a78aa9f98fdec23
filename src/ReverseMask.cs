/*
 * UI Image that draws where the stencil value differs from the reference.
 */
using UnityEngine;
using UnityEngine.UI;


public class ReverseMask : Image {
    public override Material materialForRendering {
        get {
            // A new material is built on each access, copied from the base material with NotEqual
            // as its stencil test.
            Material material = new Material(base.materialForRendering);
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return material;
        }
    }
}
