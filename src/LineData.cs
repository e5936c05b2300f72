using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class LineData
{
    public List<Line> lines = new List<Line>();

    public LineData Clone()
    {
        return new LineData { lines = lines.Select(line => line?.Clone()).ToList() };
    }
}
