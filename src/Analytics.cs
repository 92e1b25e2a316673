/*
 * Static front for event logging: each call is forwarded to the shared analytics backend, and does
 * nothing while that field tests false, so callers need no checks of their own.
 */
using UnityEngine;

public static class Analytics {
	/// <summary>
	/// Read on every call, so assigning or replacing it takes effect at once.
	/// </summary>
	public static AnalyticsBase analytics;

	public static void LogEvent(string eventId) {	
		if (analytics)
			analytics.LogEvent(eventId);					
	}	
	
	public static void LogEvent(string eventId, string[] keyVals) {	
		if (analytics)
			analytics.LogEvent(eventId, keyVals);					
	}

	public static void LogTimedEvent(string eventId) {
		if (analytics)
			analytics.LogTimedEvent(eventId);		
	}
	
	public static void EndTimedEvent(string eventId) {
		if (analytics)
			analytics.EndTimedEvent(eventId);		
	}
	
	public static void EndTimedEvent(string eventId, string[] keyVals) {
		if (analytics)
			analytics.EndTimedEvent(eventId, keyVals);		
	}
}
