/*
 * Before each cull, publishes this camera's camera-to-world and world-to-camera matrices as global
 * shader matrices.
 */
using UnityEngine;

public class ShaderCameraMatrix : MonoBehaviour
{
 void OnPreCull()
 {
  Shader.SetGlobalMatrix("_Camera2World", camera.cameraToWorldMatrix);
  Shader.SetGlobalMatrix("_World2Camera", camera.worldToCameraMatrix);
 }
}
