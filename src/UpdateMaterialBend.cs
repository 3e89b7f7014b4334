/*
 * Mirrors TurningManager's bend on this renderer's own material every frame, writing cStr to the
 * axes that type enables and zero to the other; type 0 leaves the material unchanged.
 */
using UnityEngine;

public class UpdateMaterialBend : MonoBehaviour
{
 void Update()
 {
  if (TurningManager.type == 1)
  {
   gameObject.renderer.material.SetFloat("_XBend", TurningManager.cStr);
   gameObject.renderer.material.SetFloat("_YBend", 0.0f);
  }
  else if (TurningManager.type == 2 || TurningManager.type == 3)
  {
   gameObject.renderer.material.SetFloat("_XBend", 0.0f);
   gameObject.renderer.material.SetFloat("_YBend", TurningManager.cStr);
  }
  else if (TurningManager.type > 3)
  {
   gameObject.renderer.material.SetFloat("_XBend", TurningManager.cStr);
   gameObject.renderer.material.SetFloat("_YBend", TurningManager.cStr);
  }
 }
}
