using UnityEngine;

/// <summary>
/// Marks a renderer that is only switched on and off at high quality (see
/// RoadCollider.EnableRenderers); at lower quality it keeps its state.
/// </summary>
public class RemoveForLowQty : MonoBehaviour
{
}
