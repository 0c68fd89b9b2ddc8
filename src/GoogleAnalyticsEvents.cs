/*
 * Wraps one GoogleAnalyticsV4 object, cloned from a serialized prefab in Awake, behind static
 * methods so other code can log events, screens, transactions and items without holding a
 * reference. The clone lives in a static field, so the static methods work only after some
 * instance has run Awake; before that they log an error and drop the call. Sessions start and stop
 * with application focus. The user id override is set once the login UUID becomes non-empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GoogleAnalyticsEvents : MonoBehaviour
{
	[SerializeField] private GoogleAnalyticsV4 googleAnalyticPrefab;

	private static GoogleAnalyticsV4 googleAnalytic;

	void Awake()
	{
		// The version is written onto the prefab before Instantiate so the clone carries it.
		googleAnalyticPrefab.bundleVersion = JCSystemInfo.SystemInfo.Version;
		googleAnalytic = Instantiate(googleAnalyticPrefab);
		googleAnalytic.transform.parent = transform;
		StartCoroutine(WaitForUUID());
	}

	IEnumerator WaitForUUID()
	{
		while (string.IsNullOrEmpty(JcLoginServiceWorker.GetUUID()))
		{
			yield return null;
		}
		googleAnalytic.SetUserIDOverride(JcLoginServiceWorker.GetUUID());
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus)
		{
			googleAnalytic.StartSession();
		}
		else
		{
			googleAnalytic.StopSession();
		}
	}

	public static void LogEvent(string eventName, Dictionary<string, string> dict)
	{
		if (googleAnalytic == null)
		{
			Debug.LogError("GoogleAnalyticsEvents is null!!!!");
			return;
		}

		// Parameters are flattened into one label string of key=value; pairs in dictionary
		// enumeration order, so {"a":"1","b":"2"} becomes "a=1;b=2;" and an empty dictionary gives
		// an empty label.
		var thirdParam = new StringBuilder();

		foreach (var pair in dict)
		{
			thirdParam.Append(pair.Key);
			thirdParam.Append("=");
			thirdParam.Append(pair.Value);
			thirdParam.Append(";");
		}

		// Every event is logged under the fixed category "UserAction" with value 100.
		googleAnalytic.LogEvent(eventName, "UserAction", thirdParam.ToString(), 100L);
	}

	public static void LogScreen(string screenName)
	{
		if (googleAnalytic == null)
		{
			Debug.LogError("GoogleAnalyticsEvents is null!!!!");
			return;
		}

		googleAnalytic.LogScreen(screenName);
	}

	public static void LogTransaction(string transacId, string affiliation, double price, string currency)
	{
		Debug.LogWarning(string.Format(
			"LogTransaction  transacId={0}  affiliation={1}  price={2}  currency={3} ", transacId,
			affiliation, price, currency));
		if (googleAnalytic == null)
		{
			Debug.LogError("GoogleAnalyticsEvents is null!!!!");
			return;
		}
		googleAnalytic.LogTransaction(transacId, affiliation, price, 0, 0, currency);
	}

	public static void LogItem(string transacId, string productName, string sku, string category, double price, long quantity, string currency)
	{
		Debug.LogWarning(string.Format(
			"LogItem  transacId={0}  productName={1}  sku={2}  category={3}   price ={4}  quantity = {5} ", transacId,
			productName, sku, category, price, quantity));
		if (googleAnalytic == null)
		{
			Debug.LogError("GoogleAnalyticsEvents is null!!!!");
			return;
		}

		googleAnalytic.LogItem(transacId, productName, sku, category, price, quantity, currency);
	}
}
