/*
 * A UI Graphic that renders nothing, because its mesh is always cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyGraphic : Graphic {

  protected override void OnPopulateMesh(VertexHelper vh) {
    vh.Clear();
  }
}
