/*
 * Drives a credits panel with two subpages that open one at a time, methods that open web pages,
 * and a set of debug actions. The unlock and relock methods write 1 or 0 under each listed level's
 * Stars4Lvl key and then save. LevelDetails reads that key to decide completion. Reset deletes all
 * stored keys and resets the daily reward.
 */
using UnityEngine;

public class Credits : MonoBehaviour 
{

	public GameObject mainPanel;
	public GameObject brinerexPage;
	public GameObject mosaicPage;

	public LevelDetails[] world1Prefabs;
	public LevelDetails[] world2Prefabs;
	public LevelDetails[] world3Prefabs;

	void Awake()
	{	
		ObjectBroker.Register(this);
		Hide();
	}

	void Hide()
	{
		ClosePage();
		mainPanel.SetActive(false);
	}
	
	public void Show()
	{
		mainPanel.SetActive(true);
		// Pages are closed after the panel is activated, so Show always opens on the main view
		// with neither subpage showing.
		ClosePage();
	}
	
	public void ClosePage()
	{
		mosaicPage.SetActive(false);
		brinerexPage.SetActive(false);
	}

	public void ShowBrinerex()
	{
		mosaicPage.SetActive(false);
		brinerexPage.SetActive(true);
	}

	public void ShowMosaic()
	{
		mosaicPage.SetActive(true);
		brinerexPage.SetActive(false);
	}

	public void MosaicClicked()
	{	
		Application.OpenURL("http://partner-studio.example/");
	}

	public void BellFund()
	{
		Application.OpenURL("http://www.bellfund.ca/");
	}


	public void UnlockW1()
	{
		foreach (LevelDetails level in world1Prefabs)
		{
			// Writing 1 makes IsCompleted true for a non-elite level, and IsEliteAvailable reads
			// the same key on the elite-unlocking level.
			KeychainPrefs.SetInt("Stars4Lvl" + level.levelKey, 1);
		}
		KeychainPrefs.Save();
	}

	public void UnlockW2()
	{
		foreach (LevelDetails level in world2Prefabs)
		{
			KeychainPrefs.SetInt("Stars4Lvl" + level.levelKey, 1);
		}
		KeychainPrefs.Save();
	}

	public void UnlockW3()
	{
		foreach (LevelDetails level in world3Prefabs)
		{
			KeychainPrefs.SetInt("Stars4Lvl" + level.levelKey, 1);
		}
		KeychainPrefs.Save();
	}

	public void RelockW1()
	{
		foreach (LevelDetails level in world1Prefabs)
		{
			KeychainPrefs.SetInt("Stars4Lvl" + level.levelKey, 0);
		}
		KeychainPrefs.Save();
	}
	
	public void RelockW2()
	{
		foreach (LevelDetails level in world2Prefabs)
		{
			KeychainPrefs.SetInt("Stars4Lvl" + level.levelKey, 0);
		}
		KeychainPrefs.Save();
	}
	
	public void RelockW3()
	{
		foreach (LevelDetails level in world3Prefabs)
		{
			KeychainPrefs.SetInt("Stars4Lvl" + level.levelKey, 0);
		}
		KeychainPrefs.Save();
	}

	public void DebugDaily()
	{
		DailyRewardManager.instance.ResetForTesting();
	}

	public void FreeBucks()
	{
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, 20000, InventoryManager.TransactionType.Earned, true);
	}

	public void Reset()
	{
		KeychainPrefs.DeleteAll();
		DailyRewardManager.instance.ResetForTesting();
	}
}
