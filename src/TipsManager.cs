/*
 * Hands out one tip string per call, cycling through a list and storing the position in
 * KeychainPrefs so the sequence carries on between sessions. GetTips asks FetchSettings for the
 * "Tips" list setting and passes DEFAULT_TIPS as its default. GetNextTip advances the stored index
 * and marks the tutorial done once the first tips have been shown. Past the end of the list it
 * wraps to the first tip after the tutorial block.
 */
using System.Collections.Generic;

public static class TipsManager {
	private const string CURRENT_INDEX_KEY = "TipsCurrentIndex";
	private const string DBL_COIN_TIP = "Never enough coins? Buy the double coin upgrade and never run out again!";
	/// <summary>
	/// Number of leading tips treated as the tutorial run. It is also the index that the rotation
	/// wraps back to.
	/// </summary>
	private const int NUM_TUTORIAL_TIPS = 9;
	
	/// <summary>
	/// In this list, index 9 is DBL_COIN_TIP, which is also the wrap-around target.
	/// </summary>
	private static List<string> DEFAULT_TIPS = new List<string> {
		"Keep Bears off the truck or they'll do damage!",
		"Destroy Bear trucks for massive coins bonuses!",
		"Take Down Bears with the Carts for loot!",
		"Collect gold to buy new weaponry!",
		"When bears get too close tap them to hit with the Mallet!",
		"The Tab on the bottom left lets you buy new weapon types!",
		"The tab on the bottom right lets you buy defensive weapons!",
		"Buy a heart to restore all your Health!",
		"Complete missions to gain experience!",
		DBL_COIN_TIP,
		"Take down a Big Teddy for a Ruby!",
		"Big Teddies hard to kill?  Try using an Uber Nuke!!",
		"Power Up your weapons by taking down bears!",
		"Falling bears can take out other bears!",
		"Complete missions to gain experience!",
		"Get More Bang for your buck with TNT!",
		"Bears wipe out over Hay bales!",
		"Fire spreads when bears touch!",
		"Aim for the head with wrenches for extreme damage!",
		"Level Up the wrench to throw it even faster!",
		"Level Up Grenades to increase their blast radius!",
		"Grenades have a smaller explosion but do tons of damage!",
		"Throw Molotovs at groups of bears for the most carnage!",
		"Uber Bomb Level Ups add an additional bomb!",
		"Uber Bombs blow up in the air... and rain down more bombs!",
		"Don't whiz on the Electric Fence...",
		"Use the Electric Fence to zap bears!",
		"Summon lightning with Thor's Hammer!",
		"A bullseye on a crate will give bonus weapons!",
		"Critical Hits take out bears instantly!",
		"Level up for big coin bonuses!",
		"Use Rubies to skip missions!",
		"Use Rubies to unlock new bears!",
		"Use Rubies to unlock new weapons!"
	};

	public static string GetNextTip() {
		List<string> tips = GetTips();
		if (tips == null || tips.Count == 0)
			return string.Empty;
		
		int currentIndex = KeychainPrefs.GetInt(CURRENT_INDEX_KEY, 0);
		// The stored value is the last tip shown, so it is advanced before use. A fresh start
		// therefore shows index 1, and index 0 is never returned.
		currentIndex++;
		// With NUM_TUTORIAL_TIPS at 9, the flag is set once the index reaches 8 (for example, a
		// stored 7 becomes 8).
		if (currentIndex >= NUM_TUTORIAL_TIPS - 1) {
			KeychainPrefs.SetInt("TUTORIAL_DONE", 1);
		}

		// An index past the end, or a negative one read from storage, restarts at 9 instead of 0,
		// so the tutorial tips are not shown again.
		if (currentIndex < 0 || currentIndex >= tips.Count)
			currentIndex = NUM_TUTORIAL_TIPS;
		
		// On the "Google" platform the double-coin tip is skipped by moving one step ahead. Only a
		// single step is taken.
		if (tips[currentIndex] == DBL_COIN_TIP && GamePlatform.app_platform == "Google")
			currentIndex++;
		
		string tip = tips[currentIndex];
		// The index actually shown is saved so the next call continues after it.
		KeychainPrefs.SetInt(CURRENT_INDEX_KEY, currentIndex);
		return tip;
	}
	
	private static List<string> GetTips() {
		FetchSettings fs = FetchSettings.GetInstance;
		return fs.GetListSetting<string>(DEFAULT_TIPS, new string[] { "Tips" });
	}
}
