// Stand-in for the Tapjoy Unity plugin (TapjoyPlugin events, TapjoyViewType): connect succeeds; the offerwall opens
// and is closed with nothing earned (viewClosed on the next frame); the account balance starts at 0 and only changes
// by spending. Answers arrive on the next frame.
using System;
using UnityEngine;

public enum TapjoyViewType { OFFERWALL }

public static class TapjoyPlugin
{
	/// <summary>Currency on the user's Tapjoy account.</summary>
	public static int tapPoints { get; private set; }
	public static int offerwallsShown;

	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;
	public static event Action showOffersFailed;
	public static event Action<TapjoyViewType> viewClosed;
	public static event Action<int> getTapPointsSucceeded;
	public static event Action getTapPointsFailed;
	public static event Action<int> spendTapPointsSucceeded;
	public static event Action spendTapPointsFailed;
	public static event Action<int> tapPointsEarned;

	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		EngineHost.Post(() => connectCallSucceeded?.Invoke());
	}

	public static void ShowOffers()
	{
		offerwallsShown++;
		EngineHost.Post(() => viewClosed?.Invoke(TapjoyViewType.OFFERWALL));
	}

	public static void GetTapPoints()
	{
		int points = tapPoints;
		EngineHost.Post(() => getTapPointsSucceeded?.Invoke(points));
	}

	public static void SpendTapPoints(int points)
	{
		if (points < 0 || points > tapPoints) { EngineHost.Post(() => spendTapPointsFailed?.Invoke()); return; }
		tapPoints -= points;
		int remaining = tapPoints;
		EngineHost.Post(() => spendTapPointsSucceeded?.Invoke(remaining));
	}

	public static void ActionComplete(string actionId) { }
}
