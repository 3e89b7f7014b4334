using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pools explosion effects by key (weapon type names such as "TNT" or "Cluster"). The pool starts
/// with the Explosion children of this object; a key with none free loads the prefab
/// "Explosions/" + key from Resources and keeps the copy for reuse.
/// </summary>
public class ExplosionManager : MonoBehaviour {

	public static ExplosionManager instance;

	public string resourceFolder = "Explosions/";

	private Dictionary<string, List<Explosion>> explosionsAvail = new Dictionary<string, List<Explosion>>();
	private List<Explosion> explosionsInUse = new List<Explosion>();
	private List<string> missingKeys = new List<string>();

	void Awake () {
		instance = this;
		foreach (Explosion e in GetComponentsInChildren<Explosion>()) {
			PutBack(e);
		}
	}

	/// <summary>
	/// Plays the effect for key at pos, scaled by scale; the sound starts soundDelay seconds later.
	/// </summary>
	public void ExplodeOne (Vector3 pos, string key, float scale = 1f, float soundDelay = 0f) {
		Explosion explosion = GetExplosion(key);
		if (explosion == null) {
			return;
		}
		explosion.transform.parent = null;
		explosion.transform.position = pos;
		explosion.transform.localScale = Vector3.one * scale;
		explosionsInUse.Add(explosion);
		explosion.Play(soundDelay);
		StartCoroutine(ReturnAfter(explosion, explosion.duration));
	}

	private Explosion GetExplosion (string key) {
		List<Explosion> avail;
		if (explosionsAvail.TryGetValue(key, out avail) && avail.Count > 0) {
			Explosion e = avail[0];
			avail.RemoveAt(0);
			return e;
		}
		if (missingKeys.Contains(key)) {
			return null;
		}
		GameObject prefab = Resources.Load(resourceFolder + key, typeof(GameObject)) as GameObject;
		Explosion made = null;
		if (prefab != null) {
			GameObject obj = (GameObject)Instantiate(prefab);
			made = obj.GetComponent<Explosion>();
			if (made == null) {
				made = obj.AddComponent<Explosion>();
			}
			made.key = key;
		}
		if (made == null) {
			// Logged once per key; the explosion still does its damage, it just shows nothing.
			missingKeys.Add(key);
			UtilScript.Log("ExplosionManager: no explosion effect for " + key);
		}
		return made;
	}

	private IEnumerator ReturnAfter (Explosion explosion, float wait) {
		yield return new WaitForSeconds(wait);
		if (explosionsInUse.Contains(explosion)) {
			explosionsInUse.Remove(explosion);
			explosion.Stop();
			PutBack(explosion);
		}
	}

	private void PutBack (Explosion explosion) {
		explosion.transform.parent = transform;
		explosion.transform.localPosition = Vector3.zero;
		if (!explosionsAvail.ContainsKey(explosion.key)) {
			explosionsAvail.Add(explosion.key, new List<Explosion>());
		}
		if (!explosionsAvail[explosion.key].Contains(explosion)) {
			explosionsAvail[explosion.key].Add(explosion);
		}
	}

	/// <summary>
	/// Stops every effect still playing and puts it back in its pool.
	/// </summary>
	public void Reset () {
		StopAllCoroutines();
		foreach (Explosion explosion in explosionsInUse.ToArray()) {
			explosion.Stop();
			PutBack(explosion);
		}
		explosionsInUse.Clear();
	}
}
