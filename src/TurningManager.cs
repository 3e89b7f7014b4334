/*
 * Drives the world-bending effect by writing _XBend and _YBend on a list of materials, and exposes
 * strength, action and type as statics for other scripts. Once a ResetBend timer sets canBend,
 * Update picks a bend type from the road tile's allowance along with a random strength and hold
 * time. If the tile permits, a coroutine eases the bend in, holds it, eases it out and raises
 * OnStartCurve and OnEndCurve around it. ForceHill cancels this and plays a downward hill with a
 * random lean, and the shader methods switch bend materials on device models named in the
 * NeedSurfaceShader setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurningManager : MonoBehaviour
{
 public delegate void GenericDelegate(object sender, System.EventArgs e);
 /// <summary>
 /// Raised with the bend direction, 1 or -1, as sender and null args; hill-only types 2 and 3 raise
 /// neither event.
 /// </summary>
 public static event GenericDelegate OnStartCurve;
 public static event GenericDelegate OnEndCurve;

 public Material[] BendMaterials;
 public Material[] ExtraOffsetHill;
 List<Material> BendList;
 List<Material> ExtraOffsetList;

 bool canBend;
 /// <summary>
 /// Bend kind read by SetMatBend: 1 bends X only, 2 or 3 bend Y only, above 3 bends both, and 0
 /// bends nothing.
 /// </summary>
 public static int type;
 public Vector2 ResetInterval;
 public Vector2 CornerInterval;
 public Vector2 CornerStrength;
 public Vector2 HillHeight;
 public float extraOffset;
 public float extraOffsetDowngill;

 public static bool isBending = false;
 public static float extraBendYield;
 /// <summary>
 /// Current bend strength eased by the bend coroutines; AnimatedUVs, ParticlesBendUpdate and
 /// UpdateMaterialBend read it every frame.
 /// </summary>
 public static float cStr;
 public static CurrentAction action;
 /// <summary>
 /// Drawn in Update as 0 or 1; 1 starts DoBendLeft, and DoExtraHillOffset picks extraOffset for 1
 /// and extraOffsetDowngill otherwise.
 /// </summary>
 public static float sign;

 public static bool isWaitingToForceHill = false;

 public static Shader teddyShader;

 public enum CurrentAction
 {
  Turn = 0,
  Hill = 1,
  TurnAndHill = 2,
 }

 void Awake()
 {
  BendList = new List<Material>();
  foreach (Material mat in BendMaterials)
  {
   BendList.Add(mat);
  }

  ExtraOffsetList = new List<Material>();
  foreach (Material mat in ExtraOffsetHill)
  {
   ExtraOffsetList.Add(mat);
  }

  teddyShader = Shader.Find("Mobile/Unlit Lightmaped DOF");
 }

 public void AddBendyMat(Material mat)
 {
  if (!BendList.Contains(mat))
  {
   BendList.Add(mat);
  }
  if (!ExtraOffsetList.Contains(mat))
  {
   ExtraOffsetList.Add(mat);
  }
  UpdateShader(mat);
 }

 public void RemoveBendyMat(Material mat)
 {
  if (BendList.Contains(mat))
  {
   BendList.Remove(mat);
  }
  if (ExtraOffsetList.Contains(mat))
  {
   ExtraOffsetList.Remove(mat);
  }
 }

 void OnDestroy()
 {
  FetchSettings.SettingsChangedEvent -= UpdateShader;
 }

 // The parameterless form is the one SettingsChangedEvent (an Action) calls.
 void UpdateShader() { UpdateShader(null); }

 /// <summary>
 /// Converts shaders for each name from the NeedSurfaceShader setting found in
 /// SystemInfo.deviceModel, ignoring case; with mat null, every matching bend material on Truck is
 /// converted.
 /// </summary>
 void UpdateShader(Material mat = null)
 {
  List<string> modelName = FetchSettings.GetInstance.GetListSetting<string>(new List<string>(), new string[] { "NeedSurfaceShader" });

  foreach (var item in modelName)
  {
   if ((SystemInfo.deviceModel != null) && SystemInfo.deviceModel.ToLower().Contains(item.ToLower()))
   {
    Debug.Log("Detected GPU blacklist device, revert to Surface Shader");
    UseSurfaceShader(mat);
   }
  }
 }

 void UseFragmentShader()
 {
  GameObject truck = GameObject.Find("Truck");
  TurningManager truckTurn = truck.GetComponent<TurningManager>();

  Shader surface = Shader.Find("Mobile/Unlit Lightmaped DOF");
  Shader fragment = Shader.Find("Mobile/Unlit Lightmaped Android");

  teddyShader = surface;

  for (int i = 0; i < truckTurn.BendMaterials.Length; i++)
  {
   if (truckTurn.BendMaterials[i].shader == fragment)
    truckTurn.BendMaterials[i].shader = surface;
  }
 }

 void UseSurfaceShader(Material mat = null)
 {
  // Works on the TurningManager of the object named Truck, which need not be this instance.
  GameObject truck = GameObject.Find("Truck");
  TurningManager truckTurn = truck.GetComponent<TurningManager>();

  Shader surface = Shader.Find("Mobile/Unlit Lightmaped DOF");
  Shader fragment = Shader.Find("Mobile/Unlit Lightmaped Android");

  // Without a material, teddyShader and every Truck bend material on the DOF shader move to the
  // Android one; a given material is switched whatever its shader.
  if (mat == null)
  {
   teddyShader = fragment;

   for (int i = 0; i < truckTurn.BendMaterials.Length; i++)
   {
    if (truckTurn.BendMaterials[i].shader == surface)
     truckTurn.BendMaterials[i].shader = fragment;
   }
  }
  else
  {
   mat.shader = fragment;
  }
 }

 void Start()
 {
  // type is static and may keep an earlier value; setting it to 4 makes the second call zero both
  // axes on every bend material.
  SetMatBend(0);
  type = 4;
  SetMatBend(0);

  StartCoroutine(ResetBend(15));

  FetchSettings.SettingsChangedEvent += UpdateShader;
  UpdateShader();
 }

 void Update()
 {
  if (canBend && (!isBending) && (!isWaitingToForceHill))
  {
   type = GetBendType();

   float str;
   if (type == 1)
    str = Random.Range(CornerStrength.x, CornerStrength.y);
   else
    str = Random.Range(HillHeight.x, HillHeight.y);

   float iTime = Random.Range(CornerInterval.x, CornerInterval.y);
   float rtime = Random.Range(ResetInterval.x, ResetInterval.y);

   // Integer Random.Range excludes the maximum, so sign is 0 or 1.
   sign = Random.Range(0, 2);
   if (CanBend())
   {
    if (sign == 1)
    {
     StartCoroutine(DoBendLeft(iTime, str));
    }
    else
    {
     StartCoroutine(DoBendRight(iTime, str * -1));
    }
   }

   // The next attempt comes after hold plus reset time, whether or not CanBend allowed this bend;
   // isBending also holds Update off until the bend coroutine ends.
   StartCoroutine(ResetBend(rtime + iTime));
   canBend = false;
  }
 }

 IEnumerator DoBendLeft(float iTime, float str)
 {
  isBending = true;
  if ((type != 2) && (type != 3))
  {
   OnStartCurve(1, null);
  }
  extraBendYield = 0;
  cStr = 0;
  // MoveTowards never overshoots, so cStr reaches str exactly and the loop ends; at str/2 per
  // second easing in takes 2 seconds, e.g. str 0.4 moves 0.2 per second.
  while (cStr != str)
  {
   cStr = Mathf.MoveTowards(cStr, str, (str / 2.0f) * Time.deltaTime);
   SetMatBend(cStr);
   yield return null;
  }
  yield return new WaitForSeconds(iTime);

  while (cStr != 0)
  {
   // Easing out at str/6 per second takes 6 seconds whatever the strength.
   cStr = Mathf.MoveTowards(cStr, 0, (str / 6.0f) * Time.deltaTime);
   SetMatBend(cStr);
   yield return null;
  }
  if ((type != 2) && (type != 3))
  {
   OnEndCurve(1, null);
  }

  // isBending stays set for 2 seconds after the bend flattens, delaying the next one.
  yield return new WaitForSeconds(2.0f);
  isBending = false;
 }

 IEnumerator DoBendRight(float iTime, float str)
 {
  isBending = true;
  if ((type != 2) && (type != 3))
  {
   OnStartCurve(-1, null);
  }
  extraBendYield = 0;
  cStr = 0;
  while (cStr != str)
  {
   // str is negative here, so the step is made positive; a negative maxDelta would push cStr away
   // from the target.
   cStr = Mathf.MoveTowards(cStr, str, Mathf.Abs(((str / 2.0f) * Time.deltaTime)));
   SetMatBend(cStr);
   yield return null;
  }
  yield return new WaitForSeconds(iTime);

  while (cStr != 0)
  {
   cStr = Mathf.MoveTowards(cStr, 0, Mathf.Abs(((str / 6.0f) * Time.deltaTime)));
   SetMatBend(cStr);
   yield return null;
  }

  if ((type != 2) && (type != 3))
  {
   OnEndCurve(-1, null);
  }

  yield return new WaitForSeconds(2.0f);
  isBending = false;
 }

 IEnumerator ResetBend(float iTime)
 {
  yield return new WaitForSeconds(iTime);
  canBend = true;
 }

 public void ForceHill()
 {
  StopAllCoroutines();

  isWaitingToForceHill = false;

  // Reads the first bend material, so BendList needs an entry; with no sideways bend active, type
  // 2 keeps the curve events silent, otherwise type 4 raises them.
  if (BendList[0].GetFloat("_XBend") == 0.0f)
  {
   type = 2;
  }
  else
  {
   type = 4;
  }

  canBend = false;

  StartCoroutine(ForceHillRoutine(CornerInterval.x, -HillHeight.y));
  StartCoroutine(ResetBend(CornerInterval.x + ResetInterval.x));
 }

 IEnumerator ForceHillRoutine(float iTime, float str)
 {
  isBending = true;
  if ((type != 2) && (type != 3))
  {
   OnStartCurve(-1, null);
  }
  extraBendYield = 0;

  float xBend = BendList[0].GetFloat("_XBend");
  float yBend = BendList[0].GetFloat("_YBend");
  // Integer Random.Range(-1, 2) gives -1, 0 or 1: a lean left, none or right at full corner
  // strength.
  float xTarget = CornerStrength.y * Random.Range(-1, 2);

  // Ends when yBend reaches str; xBend, moving at the same rate, may still be short of its target
  // and is then eased back from where it stopped.
  while (yBend != str)
  {
   xBend = Mathf.MoveTowards(xBend, xTarget, Mathf.Abs(((str / 2.0f) * Time.deltaTime)));
   yBend = Mathf.MoveTowards(yBend, str, Mathf.Abs(((str / 2.0f) * Time.deltaTime)));

   action = CurrentAction.TurnAndHill;

   for (int index = 0; index < BendList.Count; index++)
   {
    if (BendList[index] != null)
    {
     BendList[index].SetFloat("_XBend", xBend);
     BendList[index].SetFloat("_YBend", yBend);
    }
   }

   DoExtraHillOffset(1, yBend);
   yield return null;
  }

  yield return new WaitForSeconds(iTime);

  while (yBend != 0 || xBend != 0)
  {
   xBend = Mathf.MoveTowards(xBend, 0, Mathf.Abs(((str / 2.0f) * Time.deltaTime)));
   yBend = Mathf.MoveTowards(yBend, 0, Mathf.Abs(((str / 2.0f) * Time.deltaTime)));
   action = CurrentAction.TurnAndHill;
   for (int index = 0; index < BendList.Count; index++)
   {
    if (BendList[index] != null)
    {
     BendList[index].SetFloat("_XBend", xBend);
     BendList[index].SetFloat("_YBend", yBend);
    }
   }

   DoExtraHillOffset(1, yBend);
   yield return null;
  }
  if ((type != 2) && (type != 3))
  {
   OnEndCurve(-1, null);
  }

  yield return new WaitForSeconds(2.0f);
  isBending = false;
 }

 /// <summary>
 /// Writes bend to the axes that type selects and sets action to match; type 0 changes nothing.
 /// </summary>
 void SetMatBend(float bend)
 {
  if (type == 1)
  {
   action = CurrentAction.Turn;
   for (int index = 0; index < BendList.Count; index++)
   {
    if (BendList[index] != null)
    {
     BendList[index].SetFloat("_XBend", bend);
    }
   }
  }

  if (type == 2 || type == 3)
  {
   action = CurrentAction.Hill;
   for (int index = 0; index < BendList.Count; index++)
   {
    if (BendList[index] != null)
    {
     BendList[index].SetFloat("_YBend", bend);
    }
   }

   DoExtraHillOffset(1, bend);
  }

  if (type > 3)
  {
   action = CurrentAction.TurnAndHill;
   for (int index = 0; index < BendList.Count; index++)
   {
    if (BendList[index] != null)
    {
     BendList[index].SetFloat("_XBend", bend);
     BendList[index].SetFloat("_YBend", bend);
    }
   }
   DoExtraHillOffset(1, bend);
  }
 }

 void OnApplicationQuit()
 {
  type = 4;
  SetMatBend(0);
 }

 /// <summary>
 /// Extra lift for ExtraOffsetList materials. With sign 1, bend 0.3 and extraOffset 0.1, Y becomes 0.4.
 /// With sign 0 the extra is multiplied by zero.
 /// </summary>
 void DoExtraHillOffset(int isign, float bend)
 {
  if (sign == 1)
  {
   for (int index = 0; index < ExtraOffsetList.Count; index++)
   {
    if (ExtraOffsetList[index] != null)
    {
     ExtraOffsetList[index].SetFloat("_YBend", bend + (extraOffset * sign * isign));
    }
   }
  }
  else
  {
   for (int index = 0; index < ExtraOffsetList.Count; index++)
   {
    if (ExtraOffsetList[index] != null)
    {
     ExtraOffsetList[index].SetFloat("_YBend", bend + (extraOffsetDowngill * sign * isign));
    }
   }
  }
 }

 private bool CanBend()
 {
  // NONE allows sideways-only or up/down-only bends, SIDE_ONLY and UP_DOWN_ONLY allow their own
  // kind, and combined types need ALL; under ALL only types above 3 pass, and type 0 always fails.
  TerrainInfo.AllowedBending typeOfBendingAllowed = RoadTileManager.instance.GetLastTileAllowedBending();
  if (type == 1 && CanBendSideways(typeOfBendingAllowed))
  {
   return true;
  }

  if (type == 2 || type == 3)
  {
   if (CanBendUpDown(typeOfBendingAllowed))
   {
    return true;
   }
  }

  if (type > 3 && CanBendAllWays(typeOfBendingAllowed))
  {
   return true;
  }

  return false;
 }

 private bool CanBendSideways(TerrainInfo.AllowedBending typeOfBendingAllowed)
 {
  return (typeOfBendingAllowed == TerrainInfo.AllowedBending.NONE || typeOfBendingAllowed == TerrainInfo.AllowedBending.SIDE_ONLY);
 }

 private bool CanBendUpDown(TerrainInfo.AllowedBending typeOfBendingAllowed)
 {
  return (typeOfBendingAllowed == TerrainInfo.AllowedBending.NONE || typeOfBendingAllowed == TerrainInfo.AllowedBending.UP_DOWN_ONLY);
 }

 private bool CanBendAllWays(TerrainInfo.AllowedBending typeOfBendingAllowed)
 {
  return (typeOfBendingAllowed == TerrainInfo.AllowedBending.ALL);
 }

 private bool CanBendAtAll(TerrainInfo.AllowedBending typeOfBendingAllowed)
 {
  return (typeOfBendingAllowed != TerrainInfo.AllowedBending.NONE);
 }

 private int GetBendType()
 {
  TerrainInfo.AllowedBending typeOfBendingAllowed = RoadTileManager.instance.GetLastTileAllowedBending();
  if (CanBendAllWays(typeOfBendingAllowed))
  {
   // Range(0, 6) gives 0 to 5, of which CanBend passes only the combined types 4 and 5.
   return Random.Range(0, 6);
  }
  else if (CanBendSideways(typeOfBendingAllowed))
  {
   return 1;
  }
  else if (CanBendUpDown(typeOfBendingAllowed))
  {
   return 2;
  }
  else
  {
   return 6;
  }
 }
}
