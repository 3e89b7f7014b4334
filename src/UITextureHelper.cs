using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a picture from a URL (e.g. a friend's profile picture) into a UITexture.
/// </summary>
public class UITextureHelper : MonoBehaviour
{
	public UITexture uiTexture;

	public void LoadImageFromWeb(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}
		if (uiTexture == null)
		{
			uiTexture = GetComponent<UITexture>();
		}
		// A newer request replaces one still loading.
		StopCoroutine("LoadImage");
		StartCoroutine("LoadImage", url);
	}

	private IEnumerator LoadImage(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			UtilScript.Log("UITextureHelper - couldn't load " + url + ": " + www.error);
		}
		else if (uiTexture != null)
		{
			uiTexture.mainTexture = www.texture;
		}
		www.Dispose();
	}
}
