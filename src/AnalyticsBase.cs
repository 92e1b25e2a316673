using UnityEngine;

/// <summary>
/// An analytics service that Analytics forwards its events to, once a caller sets one.
/// </summary>
public abstract class AnalyticsBase : MonoBehaviour {
	public abstract void LogEvent(string eventId);
	public abstract void LogEvent(string eventId, string[] keyVals);
	public abstract void LogTimedEvent(string eventId);
	public abstract void EndTimedEvent(string eventId);
	public abstract void EndTimedEvent(string eventId, string[] keyVals);
}
