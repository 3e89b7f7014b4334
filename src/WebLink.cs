/*
 * On click, opens the URL that GameConfig.GetLink returns for the selected link.
 */
using UnityEngine;

public class WebLink : MonoBehaviour
{
	public GameConfig.WEB_LINKS link;

	public void OnClick()
	{
		Application.OpenURL( GameConfig.GetLink(link));
	}
}
