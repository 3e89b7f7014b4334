using UnityEngine;

/// <summary>
/// An achievement that can unlock a store item (StoreItem.unlockWithAchievement); items and
/// achievements are matched by code. It counts as completed once its flag is saved under
/// "Achievement_" + code.
/// </summary>
public class Achievement : MonoBehaviour
{
	public string code;

	public bool IsCompleted()
	{
		return KeychainPrefs.GetInt("Achievement_" + code, 0) == 1;
	}
}
