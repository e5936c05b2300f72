/*
 * Serializable record of one animation line: its ID, start and end, the from/to pair used for
 * straight playback, and an optional path of points. The property setters copy a new start or end
 * into from or to, and Clone gives the copy its own path list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class Line
{
    public int ID;
    public Vector3 startPosition;
    public Vector3 endPosition;
    public Vector3 from;
    public Vector3 to;
    public List<Vector2> customPath = new List<Vector2>();

    public Vector3 StartPosition
    {
        get
        {
            return startPosition;
        }
        set
        {
            startPosition = value;
            from = value;
        }
    }
    public Vector3 EndPosition
    {
        get
        {
            return endPosition;
        }
        set
        {
            endPosition = value;
            to = value;
        }
    }
    public Line Clone()
    {
        return new Line { ID = ID, startPosition = startPosition, endPosition = endPosition, from = from, to = to, customPath = customPath.ToList() };
    }
}
