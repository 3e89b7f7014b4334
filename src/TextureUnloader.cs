using UnityEngine;

/// <summary>
/// Keeps a texture in memory only while this object is enabled.
/// </summary>
public class TextureUnloader : MonoBehaviour
{
	public static TextureUnloader instance;
	
	UITexture uiTexture;
	public string texturePath;
	
	void Awake ()
	{
		instance = this;
		uiTexture = GetComponent<UITexture>();
	}

	void OnEnable()
	{
		LoadTexture();
	}

	void OnDisable()
	{
		UnloadTexture();
	}

	public void LoadTexture()
	{
		if(uiTexture != null)
		{
			uiTexture.mainTexture = Resources.Load(texturePath, typeof(Texture2D)) as Texture2D;
		}
		else
		{
			Debug.LogWarning("No UITexture component found for TextureUnloader to use");
		}
	}

	public void UnloadTexture()
	{
		if(uiTexture != null)
		{
			// The reference is cleared before unloading so the UITexture never draws a released
			// asset.
			Texture textureToUnload = uiTexture.mainTexture;
			uiTexture.mainTexture = null;
			
			//without this, in theory the texture will only unload when a Resource.Load of each resource happens
			Resources.UnloadAsset(textureToUnload);
		}
	}
}
