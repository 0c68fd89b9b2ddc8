using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ratings and race times (Resources/Opponents): for each race distance, as a car's DragTimes index, the
/// ratings of a few times; a time between two of them gets a rating between theirs, and the other way
/// round.
/// </summary>
public class Opponents : ScriptableObject
{
    [Serializable]
    public class Distance
    {
        /// <summary>
        /// From the slowest time to the fastest, each with its rating in ratings.
        /// </summary>
        public List<float> times = new List<float>();
        public List<float> ratings = new List<float>();
    }

    static Opponents _instance;

    public static Opponents Instance
    {
        get
        {
            if (_instance == null)
                _instance = Resources.Load<Opponents>("Opponents");
            return _instance;
        }
    }

    public List<Distance> distances = new List<Distance>();

    /// <summary>
    /// The rating of a car that runs the distance in time; the car's model does not change it.
    /// Times outside the table get the rating of its nearest end.
    /// </summary>
    public float GetRating(string car, int distance, float time)
    {
        var d = distances[distance];
        int last = d.times.Count - 1;
        if (time >= d.times[0])
            return d.ratings[0];
        for (int i = 1; i <= last; i++)
        {
            if (time >= d.times[i])
                return Mathf.Lerp(d.ratings[i - 1], d.ratings[i], (d.times[i - 1] - time) / (d.times[i - 1] - d.times[i]));
        }
        return d.ratings[last];
    }

    /// <summary>
    /// The time of a car of that rating over the distance.
    /// </summary>
    public float GetTime(int distance, float rating)
    {
        var d = distances[distance];
        int last = d.times.Count - 1;
        if (rating <= d.ratings[0])
            return d.times[0];
        for (int i = 1; i <= last; i++)
        {
            if (rating <= d.ratings[i])
                return Mathf.Lerp(d.times[i - 1], d.times[i], (rating - d.ratings[i - 1]) / (d.ratings[i] - d.ratings[i - 1]));
        }
        return d.times[last];
    }
}
