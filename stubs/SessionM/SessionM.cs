// Stand-in for the SessionM Unity SDK (SessionM, ISessionM, ISessionMCallback, SessionState, ActivityType,
// IAchievementData, UserAction): the session starts online (state _SESSION_ACTIVE; the callback set with SetCallback
// is told on the next frame); logged actions and presented activities are recorded; a presented activity is reported
// presented on the next frame and dismissed by the user the frame after; there are no unclaimed achievements.
using System.Collections.Generic;
using UnityEngine;

public enum SessionState { _SESSION_DISABLED, _SESSION_ACTIVE }

public enum ActivityType { _BANNER, _PORTAL }

public enum UserAction { }

public interface IAchievementData
{
	string GetName();
	bool IsCustom();
}

public interface ISessionM
{
	bool IsActivityPresented();
	void PresentActivity(ActivityType type);
}

public interface ISessionMCallback
{
	void NotifySessionStateChanged(ISessionM sessionM, SessionState state);
	void NotifyActivityPresented(ISessionM sessionM, ActivityType type);
	void NotifyActivityDismissed(ISessionM sessionM, ActivityType type);
}

public class SessionM : ISessionM
{
	static SessionM instance;
	public readonly List<string> loggedActions = new List<string>();
	public readonly List<ActivityType> presentedActivities = new List<ActivityType>();
	ISessionMCallback callback;
	SessionState state = SessionState._SESSION_ACTIVE;
	bool activityPresented;

	public static SessionM GetInstance() { return instance ?? (instance = new SessionM()); }

	public void SetCallback(ISessionMCallback callback)
	{
		this.callback = callback;
		Notify(c => c.NotifySessionStateChanged(this, state));
	}

	public SessionState GetSessionState() { return state; }

	public void LogAction(string action) { loggedActions.Add(action); }

	public int GetUnclaimedAchievementCount() { return 0; }

	public bool IsActivityPresented() { return activityPresented; }

	public void PresentActivity(ActivityType type)
	{
		presentedActivities.Add(type);
		activityPresented = true;
		EngineHost.Post(() =>
		{
			Deliver(c => c.NotifyActivityPresented(this, type));
			EngineHost.Post(() => { activityPresented = false; Deliver(c => c.NotifyActivityDismissed(this, type)); });
		});
	}

	void Notify(System.Action<ISessionMCallback> call) { EngineHost.Post(() => Deliver(call)); }

	void Deliver(System.Action<ISessionMCallback> call)
	{
		ISessionMCallback target = callback;
		if (target == null || (target is Object && (Object)target == null)) return;
		call(target);
	}
}
