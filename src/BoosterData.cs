using System.Collections.Generic;

public class BoosterData
{
    /// <summary>
    /// Values are sent as the protocol's BoosterType, so Nitromethane and VPBooster keep 0 and 1.
    /// </summary>
    public enum Type
    {
        Nitromethane = 0,
        VPBooster = 1,
        SuperNitro = 2,
        Insurance = 3,
        Protection = 4
    }

    /// <summary>
    /// Boosters of a car, each with the time and rounds it has left and how many were bought.
    /// </summary>
    public class BoostersContainer
    {
        public class Booster
        {
            public Type type;
            public float time;
            public int rounds;
            public int bought;
        }

        public readonly List<Booster> boosters = new List<Booster>();

        public void Add(Type type, float time, int rounds, int bought)
        {
            boosters.Add(new Booster { type = type, time = time, rounds = rounds, bought = bought });
        }
    }
}
