using UnityEngine;
using System.Collections.Generic;

public class StoreItemLoader : MonoBehaviour
{
	/// <summary>
	/// The first loader to wake becomes the shared instance; any later copy destroys its own
	/// GameObject in Awake.
	/// </summary>
	public static StoreItemLoader instance;
	/// <summary>
	/// Static, so it outlives scene loads and the Products and ProductBundles folders are added to
	/// the list only once per run.
	/// </summary>
	static bool isDefaultBundleLoaded = false;

	static bool isLoading = false;
	static List<StoreItem> storeItems = new List<StoreItem>();

	/// ---------- Init ---------- ///

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(this);
		instance = this;

		LoadFromResources();
	}

	/// ---------- Getters ---------- ///

	public List<StoreItem> GetStoreItems()
	{
		// If we're still loading, there is no list to return yet.
		if (isLoading)
		{ return null; }
		// Returns the shared list itself, so any change a caller makes is seen by every other
		// caller.
		return storeItems;
	}

	/// ---------- Loading ---------- ///

	void LoadFromResources()
	{
		isLoading = true;

		if (!isDefaultBundleLoaded)
		{
			// Products
			Object[] loadedItems = Resources.LoadAll("Products", typeof(StoreItem));
			foreach (Object loadedObject in loadedItems)
				storeItems.Add((StoreItem)loadedObject);

			// Bundles
			Object[] loadedBundes = Resources.LoadAll("ProductBundles", typeof(StoreItem));
			foreach (Object loadedObject in loadedBundes)
				storeItems.Add((StoreItem)loadedObject);

			// Sort the items.
			storeItems.Sort();

			isDefaultBundleLoaded = true;
		}

		isLoading = false;
	}

	void OnDisable()
	{
		isLoading = false;
	}
}
