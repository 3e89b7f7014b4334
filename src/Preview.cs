using UnityEngine;

/// <summary>
/// Sits beside the StoreManager and shows the store item picked in the list: its icon, and for a
/// 3D item (Store3DItem) a copy of its model loaded from Resources by objectName.
/// </summary>
public class Preview : MonoBehaviour
{
	public UITexture previewTexture;
	public Transform previewParent;

	private GameObject previewObject;

	public void ItemSelected(StoreItem item)
	{
		DestroyPreview();

		if (previewTexture != null)
		{
			previewTexture.mainTexture = item.GetButtonIcon();
		}

		Store3DItem item3D = item as Store3DItem;
		if (item3D != null && !string.IsNullOrEmpty(item3D.objectName))
		{
			GameObject model = Resources.Load(item3D.objectName, typeof(GameObject)) as GameObject;
			if (model != null)
			{
				previewObject = Instantiate(model) as GameObject;
				if (previewParent != null)
				{
					previewObject.transform.parent = previewParent;
					previewObject.transform.localPosition = Vector3.zero;
				}
			}
		}
	}

	/// <summary>
	/// Nothing selected: the icon is blanked and the model removed.
	/// </summary>
	public void Clear()
	{
		if (previewTexture != null)
		{
			previewTexture.mainTexture = null;
		}
		DestroyPreview();
	}

	public void DestroyPreview()
	{
		if (previewObject != null)
		{
			Destroy(previewObject);
			previewObject = null;
		}
	}
}
