/*
 * Holds inspector-set amounts of cash, gold, iron crates and platinum crates for the dealer prize,
 * read-only from code; the defaults are 50000, 100, 5 and 5.
 */
using UnityEngine;

public class GSDealerReward : MonoBehaviour
{
    [SerializeField]
    private int _cash = 50000;
    [SerializeField]
    private int _gold = 100;
    [SerializeField]
    private int _ironCrates = 5;
    [SerializeField]
    private int _platinumCrates = 5;

    public int Cash
    {
        get { return _cash; }
    }

    public int Gold
    {
        get { return _gold; }
    }

    public int IronCrates
    {
        get { return _ironCrates; }
    }

    public int PlatinumCrates
    {
        get { return _platinumCrates; }
    }
}
