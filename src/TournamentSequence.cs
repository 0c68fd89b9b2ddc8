/*
 * Holds an ordered, inspector-assigned list of TournamentData components.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentSequence : MonoBehaviour
{
	public List<TournamentData> sequence;
}
