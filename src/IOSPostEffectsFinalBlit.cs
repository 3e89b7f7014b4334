using UnityEngine;

public class IOSPostEffectsFinalBlit : MonoBehaviour
{
	private IOSPostEffects iOSPostEffects;
	
	void Start () 
	{
		// Looking the component up here avoids issues with script orders on startup,
		// so this will make this class more solid
		Camera cameraMain = Camera.main;
		
		if (cameraMain)
		{
			iOSPostEffects = cameraMain.GetComponent<IOSPostEffects>();
		}
		else
		{
			// Fallback when no camera is tagged MainCamera.
			iOSPostEffects = GameObject.Find("Main Camera").GetComponent<IOSPostEffects>();
		}
	}
	
	void OnPreRender()
	{
		if (iOSPostEffects.UseIOSPostEffects)
		{
			// Null destination draws to the screen, using pass 3 of cameraBlitMat.
			Graphics.Blit(iOSPostEffects.cameraRenderTexture, null, iOSPostEffects.cameraBlitMat, 3);
		}
	}
}
