/*
 * Pairs a loading step's kind with a string payload for it.
 */
using UnityEngine;

public enum LoadItemType { Prefab, ModelType, Config, Dialogs, Scene, ServerConnect}

public class LoadItem
{
	public LoadItemType LoadItemType { get; set; }
	public string Data { get; set; }
}
