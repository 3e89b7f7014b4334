using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Network time, so that daily rewards follow the real day and not the device clock. At start the
/// time is asked once from GameConstants.TIME_URL, whose answer is either seconds since 1970 (UTC)
/// or a date such as 2020-01-31T12:00:00Z; it then runs on with the real time since. TimeLoaded
/// fires after the attempt, whether it got a time or not. Without a time GetNtpTime gives
/// DateTime.MinValue. Callers read GetNtpTime at once, as from a blocking NTP query, so while the
/// answer is still on its way GetNtpTime waits for it (up to AnswerWaitSeconds).
/// </summary>
public class FetchTime : MonoBehaviour
{
	public static event Action TimeLoaded;

	private static FetchTime instance;

	private const float AnswerWaitSeconds = 5f;

	private bool hasTime = false;
	private DateTime fetchedTime;
	private float fetchedAt;
	private WWW request;
	private bool answered;

	/// <summary>
	/// The scene's FetchTime, or a new one when the scene has none.
	/// </summary>
	public static FetchTime GetInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject();
			go.name = "FetchTime";
			go.AddComponent<FetchTime>();
		}
		return instance;
	}

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start()
	{
		if (instance != this)
		{
			yield break;
		}

		string url = GameConstants.TIME_URL;
		if (!string.IsNullOrEmpty(url) && !url.StartsWith("YOUR_"))
		{
			request = new WWW(url);
			yield return request;
			TakeAnswer();
		}
		else
		{
			UtilScript.Log("FetchTime - no time address, network time unknown");
		}

		if (TimeLoaded != null)
		{
			TimeLoaded();
		}
	}

	/// <summary>
	/// The network time now, in UTC; DateTime.MinValue when none could be had.
	/// </summary>
	public DateTime GetNtpTime()
	{
		if (request != null && !answered)
		{
			System.Diagnostics.Stopwatch waited = System.Diagnostics.Stopwatch.StartNew();
			while (!request.isDone && waited.Elapsed.TotalSeconds < AnswerWaitSeconds)
			{
				System.Threading.Thread.Sleep(10);
			}
			if (request.isDone)
			{
				TakeAnswer();
			}
		}
		if (!hasTime)
		{
			return DateTime.MinValue;
		}
		return fetchedTime.AddSeconds(Time.realtimeSinceStartup - fetchedAt);
	}

	private void TakeAnswer()
	{
		if (answered)
		{
			return;
		}
		answered = true;
		if (string.IsNullOrEmpty(request.error) && Parse(request.text, out fetchedTime))
		{
			fetchedAt = Time.realtimeSinceStartup;
			hasTime = true;
		}
		else
		{
			UtilScript.LogWarning("FetchTime - no network time: " + (request.error ?? request.text));
		}
	}

	private static bool Parse(string text, out DateTime time)
	{
		time = DateTime.MinValue;
		if (text == null)
		{
			return false;
		}
		text = text.Trim();

		double seconds;
		if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
		{
			time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
			return true;
		}

		return DateTime.TryParse(text, CultureInfo.InvariantCulture,
			DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time);
	}
}
