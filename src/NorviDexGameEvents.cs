/*
 * Sends a named event with string parameters to the Facebook SDK and then to TagManager. Each send
 * is wrapped in its own try/catch, so an exception is logged and does not block the other. The
 * simple overloads turn an event or name plus a success flag into a single "value" parameter of
 * "success" or "fail".
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Firebase.Analytics;
using UnityEngine;

public static class NorviDexGameEvents
{
	public static void LogEvent(GameEvents.Event evnt, bool success = true)
	{
		// The enum member's name becomes the event name, so GameEvents.Event.LevelUp with success
		// false logs "LevelUp" with value "fail".
		LogEvent(evnt.ToString(), success);
	}

	private static void LogEvent(string eventName, string eventValue)
	{
		LogEventRich(eventName, new Dictionary<string, string> {{"value", eventValue}});
	}

	public static void LogEvent(string eventName, bool success = true)
	{
		LogEvent(eventName, (success) ? "success" : "fail");
	}

	// RICH EVENTS
	public static void LogEventRich(string eventName, Dictionary<string, string> dict)
	{
		LogEventRichFB(eventName, dict);
		LogEventTagManager(eventName, dict);
	}

	private static void LogEventRichAppsFlyer(string eventName, Dictionary<string, string> dict)
	{
		try
		{
			AppsFlyer.trackRichEvent(eventName, dict);
		}
		catch (Exception exc)
		{
			Debug.LogError(exc.Message);
		}
	}

	private static void LogEventRichFB(string eventName, Dictionary<string, string> dict)
	{
		try
		{
			// Values are copied into an object-valued dictionary because FB.LogAppEvent takes
			// Dictionary<string, object>; keys stay unique since they come from a dictionary.
			var dictObjectValues = new Dictionary<string, object>();

			foreach (var keyValuePair in dict)
			{
				dictObjectValues.Add(keyValuePair.Key, keyValuePair.Value);
			}

			FB.LogAppEvent(eventName, parameters: dictObjectValues);
		}
		catch (Exception exc)
		{
			Debug.LogError(exc.Message);
		}
	}

	private static void LogEventRichGA(string eventName, Dictionary<string, string> dict)
	{
		try
		{
			GoogleAnalyticsEvents.LogEvent(eventName, dict);
		}
		catch (Exception exc)
		{
			Debug.LogError(exc.Message);
		}
	}

	private static void LogEventRichFirebase(string eventName, Dictionary<string, string> dict)
	{
		try
		{
			// The array is sized to dict.Count and filled in enumeration order, one Parameter per
			// pair.
			var parameters = new Parameter[dict.Count];
			int pointer = 0;

			foreach (var keyValuePair in dict)
			{
				parameters[pointer] = new Parameter(keyValuePair.Key, keyValuePair.Value);
				pointer++;
			}

			FirebaseAnalytics.LogEvent(eventName, parameters);
		}
		catch (Exception exc)
		{
			Debug.LogError(exc.Message);
		}
	}

	private static void LogEventTagManager(string eventName, Dictionary<string, string> dict)
	{
		try
		{
			TagManager.PushEvent(eventName, dict);
		}
		catch (Exception exc)
		{
			Debug.LogError(exc.Message);
		}
	}
}
