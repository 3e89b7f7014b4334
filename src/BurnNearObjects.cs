using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sets fire to enemies: on a burning weapon (molotov, flame bale) it sends OnNapalm with its
/// BurnData to every bear and armoured truck within the radius, or to the one it hit.
/// </summary>
public class BurnNearObjects : MonoBehaviour {

	/// <summary>
	/// What a burn does: how long it lasts, damage per second, and whether it is napalm (molotov)
	/// rather than plain fire.
	/// </summary>
	public class BurnData {
		public float BurnTime;
		public float DPS;
		public bool isNapalm;
	}

	public float radius = 3f;
	public float burnTime = 5f;
	public float damagePerSecond = 10f;
	public bool isNapalm = true;

	private BurnData MakeBurnData () {
		BurnData data = new BurnData();
		data.BurnTime = burnTime;
		data.DPS = damagePerSecond;
		data.isNapalm = isNapalm;
		return data;
	}

	/// <summary>
	/// Burns every enemy with a collider within the radius, once each.
	/// </summary>
	public void BurnNear (Vector3 pos) {
		BurnData data = MakeBurnData();
		List<EnemyCharacter> burnt = new List<EnemyCharacter>();
		bool burntGoblin = false;
		foreach (Collider c in Physics.OverlapSphere(pos, radius)) {
			if (c == null) continue;
			EnemyCollider enemyCollider = c.GetComponent<EnemyCollider>();
			if (enemyCollider != null && enemyCollider.enemyObject != null) {
				EnemyCharacter character = enemyCollider.enemyObject.myEnemyCharacter;
				if (character != null && !burnt.Contains(character)) {
					burnt.Add(character);
					character.OnNapalm(data);
				}
			} else if (!burntGoblin && c.GetComponent<RhinoCollider>() != null && CoinGoblin.activeInstance != null && CoinGoblin.activeInstance.isActive) {
				burntGoblin = true;
				CoinGoblin.activeInstance.OnNapalm(data);
			}
		}
	}

	/// <summary>
	/// Burns the enemy that owns the hit object.
	/// </summary>
	public void BurnObject (GameObject hit) {
		BurnData data = MakeBurnData();
		EnemyCollider enemyCollider = hit.GetComponent<EnemyCollider>();
		if (enemyCollider != null && enemyCollider.enemyObject != null && enemyCollider.enemyObject.myEnemyCharacter != null) {
			enemyCollider.enemyObject.myEnemyCharacter.OnNapalm(data);
		} else if (hit.GetComponent<RhinoCollider>() != null && CoinGoblin.activeInstance != null && CoinGoblin.activeInstance.isActive) {
			CoinGoblin.activeInstance.OnNapalm(data);
		}
	}
}
