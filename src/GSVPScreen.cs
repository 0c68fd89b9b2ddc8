/*
 * Screen type deriving from IScreen that adds no behaviour.
 */
using UnityEngine;

public class GSVPScreen : IScreen
{

}
