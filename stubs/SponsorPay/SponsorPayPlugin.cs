// Stand-in for the SponsorPay (Fyber) Unity plugin (namespace SponsorPay: SponsorPayPlugin, RequestError; global
// SponsorPayPluginMonoBehaviour): the offerwall opens and closes with nothing earned (OnOfferWallResultReceived
// "CLOSED"); a coin request answers a delta of 0 coins, or fails before Start. Answers arrive on the next frame.
using System;
using UnityEngine;

namespace SponsorPay
{
	public class RequestError
	{
		public string Message;
	}

	public class SponsorPayPlugin
	{
		public string appId, userId, securityToken;

		public event Action<string> OnNativeExceptionReceived;
		public event Action<string> OnOfferWallResultReceived;
		public event Action<double, string> OnDeltaOfCoinsReceived;
		public event Action<RequestError> OnDeltaOfCoinsRequestFailed;

		public void Start(string appId, string userId, string securityToken)
		{
			this.appId = appId;
			this.userId = userId;
			this.securityToken = securityToken;
		}

		public void LaunchOfferWall(string currencyId)
		{
			EngineHost.Post(() => OnOfferWallResultReceived?.Invoke("CLOSED"));
		}

		public void RequestNewCoins()
		{
			if (appId == null) EngineHost.Post(() => OnDeltaOfCoinsRequestFailed?.Invoke(new RequestError { Message = "SDK not started" }));
			else EngineHost.Post(() => OnDeltaOfCoinsReceived?.Invoke(0, string.Empty));
		}
	}
}

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
	static SponsorPay.SponsorPayPlugin plugin;

	public static SponsorPay.SponsorPayPlugin PluginInstance
	{
		get { return plugin ?? (plugin = new SponsorPay.SponsorPayPlugin()); }
	}
}
