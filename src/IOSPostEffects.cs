using UnityEngine;

/// <summary>
/// Sits on the main camera. On iOS builds the camera draws into cameraRenderTexture and
/// IOSPostEffectsFinalBlit copies it to the screen through cameraBlitMat; elsewhere the camera
/// draws straight to the screen.
/// </summary>
public class IOSPostEffects : MonoBehaviour
{
	public bool UseIOSPostEffects = false;
	public Material cameraBlitMat;
	public RenderTexture cameraRenderTexture;

	void Awake()
	{
#if UNITY_IPHONE
		if (UseIOSPostEffects && cameraRenderTexture != null)
		{
			camera.targetTexture = cameraRenderTexture;
		}
		else
		{
			UseIOSPostEffects = false;
		}
#else
		UseIOSPostEffects = false;
#endif
	}
}
