/*
 * Links the inspector-ordered LevelDetails array into a chain on Awake, setting each entry's
 * prevLevel and nextLevel, with null at both ends.
 */
using UnityEngine;

public class KittensLevelManager : MonoBehaviour
{
	public LevelDetails[] levelDetailArray;

	void Awake()
	{
		LevelDetails prev = null;
		int idx = 0;
		foreach (LevelDetails deets in levelDetailArray) {
			deets.prevLevel = prev;
			if (idx < levelDetailArray.Length - 1) {
				deets.nextLevel = levelDetailArray[idx + 1];
			} else {
				deets.nextLevel = null;
			}
			prev = deets;
			idx++;
		}
	}
}
