/*
 * Shifts an object along with the road bend. A base position (world or local, per localSpace) and
 * its world position are cached on Awake, OnEnable and ExecArb. UpdatePosition adds to the base an
 * amount scaled by TurningManager.cStr, chosen by the current action and by distance to the main
 * camera, plus offset. The Exec flags choose which hooks apply it, and OnDisable zeroes the local
 * position.
 */
using UnityEngine;

public class ParticlesBendUpdate : MonoBehaviour
{
 public bool ExecOnAwake;
 public bool ExecOnEnable;
 public bool ExecOnUpdate;

 public bool localSpace;

 Transform camTransform;
 Vector3 cachePosition;
 Vector3 globalCache;

 Vector3 preEnable;

 public Vector3 offset;

 public float modifier = 1;

 void Awake()
 {
  camTransform = Camera.main.transform;

  if (!localSpace)
  {
   cachePosition = transform.position;
   globalCache = cachePosition;
  }
  else
  {
   cachePosition = transform.localPosition;
   globalCache = transform.position;
  }

  if (ExecOnAwake)
  {
   UpdatePosition();
  }
 }

 public void OnEnable()
 {
  if (!localSpace)
  {
   cachePosition = transform.position;
   globalCache = cachePosition;
  }
  else
  {
   cachePosition = transform.localPosition;
   globalCache = transform.position;
  }

  if (ExecOnEnable)
  {
   UpdatePosition();
  }
 }

 public void OnDisable()
 {
  transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
 }

 void Update()
 {
  if (ExecOnUpdate)
  {
   UpdatePosition();
  }
 }

 public void ExecArb()
 {
  if (!localSpace)
  {
   cachePosition = transform.position;
   globalCache = cachePosition;
  }
  else
  {
   cachePosition = transform.localPosition;
   globalCache = transform.position;
  }
  UpdatePosition();
 }

 public void UpdatePosition()
 {
  // At zero strength nothing is written, so the last shifted position stays.
  if (TurningManager.cStr != 0)
  {
   Vector3 camPos = camTransform.position;
   Vector3 objPos = transform.position;

   float camX = (camPos.x - objPos.x);

   Vector3 localtest = new Vector3(0.0f, 0.0f, 0.0f);

   // Objects within 3 units of the camera on X, or past it, get no bend shift and are placed at
   // offset alone, not at their base.
   if (camX > 3.0f)
   {
    if (TurningManager.action == TurningManager.CurrentAction.Turn)
    {
     // For example, cStr 0.01, a camera 50 units from the cached world position and modifier 1
     // shift Z by 0.5.
     localtest = cachePosition + (new Vector3(0.0f, 0.0f, (TurningManager.cStr) * Vector3.Distance(globalCache, camTransform.position) * modifier));
    }
    else if (TurningManager.action == TurningManager.CurrentAction.Hill)
    {
     localtest = cachePosition + (new Vector3(0.0f, (TurningManager.cStr), 0.0f) * camX * modifier);
    }
    else if (TurningManager.action == TurningManager.CurrentAction.TurnAndHill)
    {
     localtest = cachePosition + (new Vector3(0.0f, (TurningManager.cStr), (TurningManager.cStr)) * Vector3.Distance(globalCache, camTransform.position) * modifier);
    }
   }

   if (!localSpace)
   {
    transform.position = localtest;
    transform.position += offset;
   }
   else
   {
    transform.localPosition = localtest;
    transform.localPosition += offset;
   }
  }
 }
}
