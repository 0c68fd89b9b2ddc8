/*
 * Keeps loading-screen dialog lines in a static table keyed by speaker, filled once from a CSV or
 * XML source and emptied by Unload. Lookups match a person to the first key whose trimmed,
 * lower-cased text starts with that person's prefix and return that key's lines or a random one of
 * them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class LoadingDialogsController
{
	public const string FILE_NAME = "LoadingScreenDialogsTable";
	static Dictionary<string, List<string>> dialogs { get; set; }

	private static string GetPersonNameFromDictionary(LevelData.Comics.PersonList person)
	{
		string personKey = string.Empty;
		Func<string, bool> personPredictate = null;

		switch(person)
		{
			case LevelData.Comics.PersonList.FettyWap:
			personPredictate = (key) => 
			{
				return key.StartsWith("fetty")
				|| key.StartsWith("fatty");
			};
			break;

			case LevelData.Comics.PersonList.Monty:
			personPredictate = (key) =>
			{
				return key.StartsWith("monty");
			};
			break;

			case LevelData.Comics.PersonList.UNDERGROUND:
			personPredictate = (key) => 
			{
				return key.StartsWith("underground");
			};
			break;
		}

		foreach(var key in dialogs.Keys)
		{
			// Matching ignores case and surrounding spaces, but the untouched key is returned so
			// it still indexes the dictionary.
			string trimmedKey = key.Trim().ToLower();
			if (personPredictate(trimmedKey))
			{
				personKey = key;
				break;
			}
		}
		return personKey;
	}

	public static void LoadDialogFile()
	{
		LoadCSVDialogs(ResourcesLoader.Load<TextAsset>(FILE_NAME).text);
	}

	public static void LoadFromXml(TextAsset asset)
	{
		// Loading is skipped while a non-empty table exists; call Unload first to reload.
		if (dialogs != null && dialogs.Count > 0) return;
		dialogs = new Dictionary<string, List<string>>();

		Xml2Table.XmlData xml = Xml2Table.LoadXmlFromAsset(asset);
		int count = xml.data.Count - 1;
		List<string> globalProperties = xml.data[0];
		// Row 0 is the header, so data rows are read at i + 1.
		for (int i = 0; i < count; i++)
		{
			string key = xml.data[i + 1][0];
			string value = xml.data[i + 1][1];
			if (dialogs.ContainsKey (key)) {
				dialogs [key].Add (value);
			} else {
				dialogs.Add (key, new List<string> () { value });
			}
		}
	}

	public static void LoadCSVDialogs(string text)
	{
		if (dialogs != null && dialogs.Count > 0) return;

		string[] lines = text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
		dialogs = new Dictionary<string, List<string>>();

		// Starts at 1 to skip the header line; each row is key;value and repeated keys collect
		// their values in one list.
		for(int i = 1; i < lines.Length; ++i)
		{
			string line = lines[i];
			string[] lineSegments = line.Split(new char[]{';'});
			string key = lineSegments[0];
			string value = (lineSegments[1]);
			if (dialogs.ContainsKey(key))
			{
				dialogs[key].Add(value);
			}
			else
			{
				dialogs.Add(key, new List<string>() {value});
			}
		}
	}

	public static List<string> GetDialogList(LevelData.Comics.PersonList person)
	{
		List<string> list = new List<string> ();
		string personKey = GetPersonNameFromDictionary(person);
		if (!string.IsNullOrEmpty(personKey))
		{
			// This is the stored list itself, so changes made by callers alter the table.
			list = dialogs[personKey];
		}
		return list;
	}

	public static string GetRandomDialog(LevelData.Comics.PersonList person)
	{
		string retVal = string.Empty;
		List <string> list = GetDialogList(person);
		if (list.Count > 0)
		{
			// The upper bound is exclusive, so the index stays within 0 to Count - 1.
			var index = UnityEngine.Random.Range(0, list.Count);
			retVal = list[index];
		}
		return retVal;
	}

	public static void Unload()
	{
		if (dialogs != null)
		{
			dialogs.Clear();
			dialogs = null;
		}
	}
}
