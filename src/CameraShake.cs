using UnityEngine;

/// <summary>
/// Short jolt of the object's local position (the game camera, or a menu panel), fading out over
/// the requested duration. Runs on real time so it also finishes while the game is paused.
/// </summary>
public class CameraShake : MonoBehaviour {

	public float shakeAmount = 0.25f;

	private Vector3 restPosition;
	private bool isShaking = false;
	private float shakeStart;
	private float shakeDuration;

	public void QuickShake (float duration) {
		if (!isShaking) {
			restPosition = transform.localPosition;
		}
		isShaking = true;
		shakeStart = Time.realtimeSinceStartup;
		shakeDuration = Mathf.Max(0.01f, duration);
	}

	public void StopShake () {
		if (isShaking) {
			transform.localPosition = restPosition;
		}
		isShaking = false;
	}

	void LateUpdate () {
		if (!isShaking) return;
		float elapsed = Time.realtimeSinceStartup - shakeStart;
		if (elapsed >= shakeDuration) {
			StopShake();
			return;
		}
		float strength = shakeAmount * (1f - elapsed / shakeDuration);
		transform.localPosition = restPosition + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), Random.Range(-strength, strength));
	}
}
