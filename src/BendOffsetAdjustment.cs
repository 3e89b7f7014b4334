/*
 * Lifts the listed objects by 0.5 units over half a second when TurningManager starts a Hill curve
 * with sign above zero, and drops them back when a curve ends. Handlers subscribe in Awake and
 * unsubscribe in OnDestroy, and executed makes a drop follow only a lift.
 */
using UnityEngine;
using System.Collections;

public class BendOffsetAdjustment : MonoBehaviour
{
 internal bool executed;
 public GameObject[] objects;

 void Awake()
 {
  TurningManager.OnStartCurve += OnStartCurve;
  TurningManager.OnEndCurve += OnEndCurve;
 }

 void OnDestroy()
 {
  TurningManager.OnStartCurve -= OnStartCurve;
  TurningManager.OnEndCurve -= OnEndCurve;
 }

 public void OnStartCurve(object sender, System.EventArgs args)
 {
  if (this != null)
  {
   StartCoroutine(OnCurveStart());
  }
 }

 IEnumerator OnCurveStart()
 {
  // Waiting a frame lets TurningManager's first SetMatBend set action for this curve, since the
  // event is raised before that call.
  yield return null;
  if ((TurningManager.action == TurningManager.CurrentAction.Hill) && (TurningManager.sign > 0))
  {
   for (int i = 0; i < objects.Length; i++)
   {
    iTween.MoveBy(objects[i], new Vector3(0.0f, 0.5f, 0.0f), 0.5f);
   }
   executed = true;
  }
 }

 public void OnEndCurve(object sender, System.EventArgs args)
 {
  try
  {
   StartCoroutine(OnCurveEnd());
  }
  catch (System.Exception)
  {
  }
 }

 IEnumerator OnCurveEnd()
 {
  yield return null;
  if (executed)
  {
   for (int i = 0; i < objects.Length; i++)
   {
    iTween.MoveBy(objects[i], new Vector3(0.0f, -0.5f, 0.0f), 0.5f);
   }
   executed = false;
  }
 }
}
