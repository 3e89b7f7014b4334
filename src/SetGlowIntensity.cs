/*
 * Pulses mat's _Glow every frame between cadd and cadd plus multiplier along a sine of time.
 */
using UnityEngine;

public class SetGlowIntensity : MonoBehaviour
{
 public float multiplier;
 public float cadd;
 public Material mat;

 void Update()
 {
  float tsin = Mathf.Sin(Time.time);
  tsin += 1;
  tsin /= 2;
  float sin = (tsin * multiplier) + cadd;
  mat.SetFloat("_Glow", sin);
 }
}
