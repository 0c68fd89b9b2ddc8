using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line through the points added over the last recordTime seconds; Evaluate(t) gives the point of
/// t seconds ago, between the two records around it.
/// </summary>
public class TimedSpline
{
    readonly float recordTime;
    readonly float tolerance;
    // Newest first; each point with its age in seconds.
    readonly List<KeyValuePair<float, Vector3>> points = new List<KeyValuePair<float, Vector3>>();

    /// <summary>
    /// A point nearer than tolerance to the last one replaces it rather than adding one.
    /// </summary>
    public TimedSpline(float recordTime, float tolerance)
    {
        this.recordTime = recordTime;
        this.tolerance = tolerance;
    }

    public int pointsNum
    {
        get { return points.Count; }
    }

    public Vector3 lastPoint
    {
        get { return points[0].Value; }
    }

    /// <summary>
    /// Adds the point period seconds after the last one; points older than recordTime are dropped,
    /// but for one to evaluate against.
    /// </summary>
    public void AddPoint(Vector3 point, float period)
    {
        for (int i = 0; i < points.Count; i++)
            points[i] = new KeyValuePair<float, Vector3>(points[i].Key + period, points[i].Value);
        if (points.Count > 0 && (point - points[0].Value).magnitude < tolerance)
            points.RemoveAt(0);
        points.Insert(0, new KeyValuePair<float, Vector3>(0f, point));
        while (points.Count > 2 && points[points.Count - 2].Key >= recordTime)
            points.RemoveAt(points.Count - 1);
    }

    public Vector3 Evaluate(float time)
    {
        if (points.Count == 0)
            return Vector3.zero;
        for (int i = 1; i < points.Count; i++)
        {
            if (points[i].Key >= time)
            {
                var newer = points[i - 1];
                var older = points[i];
                return Vector3.Lerp(newer.Value, older.Value, (time - newer.Key) / Mathf.Max(older.Key - newer.Key, 1e-6f));
            }
        }
        return points[points.Count - 1].Value;
    }
}
