/*
 * Keeps a static catalogue of bear outfits, each pairing a texture, unlock level, price and
 * accessory slots, and records purchases in KeychainPrefs under the outfit name plus "Bought".
 * SetupOutfits must run first: it fills the dictionary used for lookup by name and the list kept
 * in registration order, and marks the default outfit as bought. Lookups by name, by unlock level
 * and random choice among purchased outfits allowed in the current scene all read that shared
 * state. When nothing matches, they fall back to a freshly built default outfit.
 */
using System.Collections.Generic;
using UnityEngine;

public class BearOutfits : MonoBehaviour {

	/// <summary>
	/// Plain data for one outfit; each accessory field names a HatPool hat for one attach point.
	/// </summary>
	public class OutfitDetails {
		public OutfitName name;
		public string textureName;
		public string imageUrl;
		public int rubyPrice;
		public HatPool.HatType headAccessory;
		public HatPool.HatType leftShoulderAccessory;
		public HatPool.HatType rightShoulderAccessory;
		public HatPool.HatType leftHandAccessory;
		public HatPool.HatType rightHandAccessory;
		public HatPool.HatType neckAccessory;
		public int levelUnlocked;
		
		/// <summary>
		/// Leaves imageUrl null and the accessory fields at the enum's default value, with a price
		/// of 10.
		/// </summary>
		public OutfitDetails () {
			name = OutfitName.Default;
			textureName = string.Empty;
			levelUnlocked = 0;
			rubyPrice = 10;
		}
		
		/// <summary>
		/// Every accessory slot starts as None; callers set only the slots an outfit uses after
		/// construction.
		/// </summary>
		public OutfitDetails (OutfitName outfitName, string texture, int level, string imgUrl, int price) {
			name = outfitName;
			textureName = texture;
			levelUnlocked = level;
			imageUrl = imgUrl;
			rubyPrice = price;
			headAccessory = HatPool.HatType.None;
			leftShoulderAccessory = HatPool.HatType.None;
			rightShoulderAccessory = HatPool.HatType.None;
			leftHandAccessory = HatPool.HatType.None;
			rightHandAccessory = HatPool.HatType.None;
			neckAccessory = HatPool.HatType.None;
		}

	}
	
	public enum OutfitName {
		Default, Biker, Clock, Pirate, Indian, RoadWarrior, Lumberjack, PandaSamurai, Mobster, Ninja, PinkCarebear, Cowboy, AussieHunter, BlueCarebear, ScaryBallerina, ScaryCheerleader, GoldenBear, Mummy, Pharaoh, Anubis
	}
	
	/// <summary>
	/// Null until SetupOutfits runs, so every lookup below needs that call first.
	/// </summary>
	public static Dictionary<OutfitName, OutfitDetails> outfitDict;
	/// <summary>
	/// Created once when the class loads and only appended to by SetupOutfits, in ascending unlock
	/// level; unlike outfitDict it is not recreated by each setup call.
	/// </summary>
	public static List<OutfitDetails> outfitList = new List<OutfitDetails>();
	
	public static void SetupOutfits () {
		// Dictionary.Add throws on a repeated key, so each OutfitName can be registered once per
		// setup.
		outfitDict = new Dictionary<OutfitName, OutfitDetails>();
		
		OutfitDetails outfit = DefaultOutfit();
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		// Only the default outfit is marked bought here, so IsOutfitPurchased reports it owned
		// from the first setup on.
		KeychainPrefs.SetInt(outfit.name.ToString() + "Bought", 1);
		
		// Each entry follows the same pattern: build it with texture, unlock level, image and a
		// price cast from GameParameters, set its accessory slots, then add it to both
		// collections.
		outfit = new OutfitDetails(OutfitName.Biker, "teddy_Biker", 2, "bubba.PNG", (int)GameParameters.bearPrice2);
		outfit.headAccessory = HatPool.HatType.BikerShades;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Pirate, "teddy_Pirate", 3, "scurvy.PNG", (int)GameParameters.bearPrice3);
		outfit.leftHandAccessory = HatPool.HatType.Hook;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.RoadWarrior, "teddy_roadW", 4, "moe.PNG", (int)GameParameters.bearPrice4);
		outfit.headAccessory = HatPool.HatType.Mohawk;
		outfit.leftShoulderAccessory = HatPool.HatType.RoadWarriorShoulderL;
		outfit.rightShoulderAccessory = HatPool.HatType.RoadWarriorShoulderR;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Clock, "teddy_Homie", 5, "jayb.PNG", (int)GameParameters.bearPrice5);
		outfit.headAccessory = HatPool.HatType.GangsterHat;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);

		outfit = new OutfitDetails(OutfitName.BlueCarebear, "teddy_BlueCarebear", 6, "blu.PNG", (int)GameParameters.bearPrice6);
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.ScaryBallerina, "teddy_BlackSwan", 7, "madmarge.PNG", (int)GameParameters.bearPrice7);
		outfit.headAccessory = HatPool.HatType.BlackSwanMask;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.AussieHunter, "teddy_CrocHunter", 8, "croc.PNG", (int)GameParameters.bearPrice8);
		outfit.headAccessory = HatPool.HatType.OutbackHat;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.PinkCarebear, "teddy_FushsiaCarebear", 9, "angrysally.PNG", (int)GameParameters.bearPrice9);
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.ScaryCheerleader, "teddy_CheerLeader", 10, "dixie.PNG", (int)GameParameters.bearPrice10);
		outfit.leftHandAccessory = HatPool.HatType.CheerleaderBraceletL;
		outfit.rightHandAccessory = HatPool.HatType.CheerleaderBraceletR;
		outfit.headAccessory = HatPool.HatType.CheerleaderHair;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Mummy, "teddy_Mummy", 11, "goldpaw.PNG", (int)GameParameters.bearPrice11);
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Indian, "teddy_Indian", 12, "bigchief.PNG", (int)GameParameters.bearPrice12);
		outfit.headAccessory = HatPool.HatType.Feather;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Cowboy, "teddy_cowboy", 14, "tex.PNG", (int)GameParameters.bearPrice14);
		outfit.headAccessory = HatPool.HatType.CowboyHat;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Lumberjack, "teddy_Lumberjack", 16, "timber.PNG", (int)GameParameters.bearPrice16);
		outfit.headAccessory = HatPool.HatType.LumberJack;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Mobster, "teddy_Mobster", 19, "bearface.PNG", (int)GameParameters.bearPrice19);
		outfit.headAccessory = HatPool.HatType.Mobster;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.PandaSamurai, "teddy_PandaMonk", 22, "masterdong.PNG", (int)GameParameters.bearPrice22);
		outfit.headAccessory = HatPool.HatType.PandaHat;
		outfit.neckAccessory = HatPool.HatType.PandaNecklace;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Ninja, "teddy_Ninja", 25, "kenny.PNG", (int)GameParameters.bearPrice25);
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		//Egypt Bears
		outfit = new OutfitDetails(OutfitName.Pharaoh, "teddy_Pharoah", 32, "goldpaw.PNG", (int)GameParameters.bearPricePharaoh);
		outfit.headAccessory = HatPool.HatType.Pharaoh;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.GoldenBear, "teddy_Gold", 50, "goldpaw.PNG", (int)GameParameters.bearPrice50);
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
		outfit = new OutfitDetails(OutfitName.Anubis, "teddy_Anubis", 75, "goldpaw.PNG", (int)GameParameters.bearPriceAnubis);
		outfit.headAccessory = HatPool.HatType.Anubis;
		outfitDict.Add(outfit.name, outfit);
		outfitList.Add(outfit);
		
	}
	
	
	
	/// <summary>
	/// Keeps outfits that are both purchased and listed in the current scene's allowedOutfits, then
	/// picks one uniformly. For example, with Default and Biker bought but a scene allowing only
	/// Biker and Pirate, Biker is always returned.
	/// </summary>
	public static OutfitDetails GetRandomUnlockedOutfit () {
		List<OutfitDetails> possibleOutfits = new List<OutfitDetails>();
		
		
		RoadTileManager rtm = RoadTileManager.instance;
		List<OutfitName> allowedOutfits = new List<OutfitName>(rtm.GetCurrentSceneInfo().allowedOutfits);
		
		foreach (OutfitDetails od in outfitList) {
			if (IsOutfitPurchased(od) && allowedOutfits.Contains(od.name)) {
				possibleOutfits.Add(od);
			}
		}
		if (possibleOutfits.Count > 0) {
			return possibleOutfits[Random.Range(0, possibleOutfits.Count)];
		} else {
			// If no candidate is found, such as in a scene that allows no purchased outfit, the
			// method logs an error and returns a new default outfit rather than the instance
			// stored in outfitDict.
			Debug.LogError("Failed to find random unlocked outfit, sending default instead");
			return DefaultOutfit();
		}
	}
	
	/// <summary>
	/// Returns the shared instance from outfitDict, so changes made to it show up in later lookups;
	/// an unregistered name logs an error and yields a new default.
	/// </summary>
	public static OutfitDetails GetSpecificOutfit (OutfitName outfitToGet) {
		if (outfitDict.ContainsKey(outfitToGet)) {
			return outfitDict[outfitToGet];
		} else {
			Debug.LogError("Failed to find specific outfit - " + outfitToGet.ToString() + ", sending default instead");
			return DefaultOutfit();
		}
	}
	
	/// <summary>
	/// Builds a new object on every call, with level 0, an empty image name and a price of 0.
	/// </summary>
	private static OutfitDetails DefaultOutfit () {
		OutfitDetails od = new OutfitDetails(OutfitName.Default, "teddy", 0, string.Empty, 0);
		return od;
	}
	
	/// <summary>
	/// True when the level equals some outfit's unlock level and that outfit is not bought. For
	/// example, level 2 with Biker unbought gives true, and level 13 gives false because no outfit
	/// unlocks there.
	/// </summary>
	public static bool UnlockedSomethingNew (int level) {
		foreach (OutfitDetails od in outfitDict.Values) {
			if (level == od.levelUnlocked && !IsOutfitPurchased(od)) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unlock levels are all distinct in SetupOutfits, so at most one outfit matches; a level with
	/// none, such as 13, returns null and callers must check for it.
	/// </summary>
	public static OutfitDetails GetUnlockedBearAt (int level) {
		foreach (OutfitDetails od in outfitDict.Values) {
			if (level == od.levelUnlocked) {
				return od;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Both purchase methods write the key format that IsOutfitPurchased reads, for example
	/// "BikerBought" set to 1.
	/// </summary>
	public static void PurchaseOutfit (OutfitDetails outfit) {
		KeychainPrefs.SetInt(outfit.name.ToString() + "Bought", 1);
	}
	
	public static void PurchaseOutfitName (OutfitName outfitName) {
		KeychainPrefs.SetInt(outfitName.ToString() + "Bought", 1);
	}
	
	public static bool IsOutfitPurchased (OutfitDetails outfit) {
		// A missing key reads as 0, so an outfit counts as purchased only once its key holds 1.
		return KeychainPrefs.GetInt(outfit.name.ToString() + "Bought", 0) == 1;
	}
	
}
