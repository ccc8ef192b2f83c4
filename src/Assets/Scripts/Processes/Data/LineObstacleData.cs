/*
 * A line obstacle whose points are kept twice: as serializable rawPoints and as a lazily built
 * Vector2 cache. Every edit method updates both lists at the same index so they stay aligned. The
 * cache is built from rawPoints on first access and never rebuilt, so rawPoints must not be edited
 * directly after that. Both building the cache and GetLineCount throw if rawPoints is null.
 * ToObstacleConfigStr writes the type, height and points as a JSON object.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[System.Serializable]
public class LineObstacleData : ObstacleData {
    
    public float height;

    public List<SaveableVector2> rawPoints;
    /// <summary>
    /// The cache is null until InitVector2Points runs; as a private field it is left out of Unity
    /// serialization.
    /// </summary>
    private List<Vector2> points;

    public Vector2 GetPoint(int index)
    {
        InitVector2Points();
        return points[index];
    }

    public void SetPoint(int index, Vector2 pos)
    {
        InitVector2Points();
        points[index] = pos;
        rawPoints[index] = new SaveableVector2(pos.x, pos.y);
    }

    public void AddPoint(Vector2 pos)
    {
        InitVector2Points();
        points.Add(pos);
        rawPoints.Add(new SaveableVector2(pos.x, pos.y));
    }
    
    public void InsertPoint(int index, Vector2 pos)
    {
        InitVector2Points();
        points.Insert(index, pos);
        rawPoints.Insert(index, new SaveableVector2(pos.x, pos.y));
    }

    public void RemovePoint(int index)
    {
        InitVector2Points();
        points.RemoveAt(index);
        rawPoints.RemoveAt(index);
    }

    /// <summary>
    /// Counts points, not segments, and reads rawPoints without building the cache.
    /// </summary>
    public int GetLineCount()
    {
        return rawPoints.Count;
    }

    /// <summary>
    /// Returns the cache list itself; changes made through it do not reach rawPoints.
    /// </summary>
    public List<Vector2> GetVector2Points()
    {
        InitVector2Points();
        return points;
    }

    private void InitVector2Points()
    {
        if (points == null)
        {
            points = new List<Vector2>();
            foreach (var rawPoint in rawPoints)
            {
                points.Add(rawPoint.ToVector2());
            }
        }
    }

    /// <summary>
    /// Produces, for example, {"type":1,"height":2,"points":[{"x":0,"y":1}]}. A null or empty
    /// rawPoints list gives "points":[].
    /// </summary>
    public override string ToObstacleConfigStr()
    {
        StringBuilder result = new StringBuilder();
        result.Append("{\"type\":").Append(type).Append(",");
        result.Append("\"height\":").Append(height).Append(",");
        result.Append("\"points\":[");
        if (rawPoints != null && rawPoints.Count > 0)
        {
            bool first = true;
            foreach (var point in rawPoints)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    result.Append(",");
                }
                // Doubled braces in the interpolated string produce literal { and } characters.
                result.Append($"{{\"x\":{point.x},\"y\":{point.y}}}");
            }
        }
        result.Append("]}");
        return result.ToString();
    }
}
