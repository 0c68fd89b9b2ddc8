/*
 * Moves the map view forward as new maps unlock. After each race it compares maxAvailableMap with
 * the last shown index and, on an increase, scrolls there over two seconds per map skipped. It
 * also selects the new map's story pin, until the last map is reached.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialNextMap : TutorialBase
{

	/// <summary>
	/// Static, so it persists across instances; -1 means not yet taken from the map screen.
	/// </summary>
	static int _currentMapIndex = -1;
	IEnumerator WaitForEndOfRace()
	{
		while (Race.IsRace())
			yield return null;
	}

	protected override IEnumerator Activate()
	{
		yield return StartCoroutine(WaitForScreen<MapScreen>());
		MapScreen screen = ScreenController.instance.GetScreen<MapScreen> ();

		int maxMap = screen.mapSelector.maps.Count - 1;

		if(_currentMapIndex < 0)
			_currentMapIndex = screen.mapSelector.maxAvailableMap;
		
		while(_currentMapIndex < maxMap)
		{
			yield return StartCoroutine(WaitForScreenOrRace<MapScreen>());
				
			if (Race.IsRace())
			{
				yield return WaitForEndOfRace();
			}
			else
			{
				yield return new WaitForSeconds(0.5f);

				int idx =  screen.mapSelector.maxAvailableMap;

				if(idx > _currentMapIndex)
				{
					screen.mapSelector.maps[idx].SetInitPin(true);

					float delay = (idx - _currentMapIndex)*2.0f;
					screen.mapSelector.GotoPage(idx, delay);
					screen.mapSelector.maps[idx].SelectPinByMode(MapPin.GameMode.Story);

					_currentMapIndex = idx;

					MapScreen.initialSwipe = true;

					yield return new WaitForSeconds(delay);
				}
				yield return null;
			}
		}
	}

	
}
