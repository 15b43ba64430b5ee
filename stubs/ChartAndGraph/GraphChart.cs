// Stand-in for the Chart And Graph package's graph chart (ChartAndGraph.GraphChart and its GraphData):
// keeps each category's points, without drawing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartAndGraph
{
    public struct DoubleVector2
    {
        public double x, y;
        public DoubleVector2(double x, double y) { this.x = x; this.y = y; }
    }

    public class GraphChart : MonoBehaviour
    {
        public GraphData DataSource { get; } = new GraphData();
    }

    public class GraphData
    {
        readonly Dictionary<string, List<DoubleVector2>> categories = new Dictionary<string, List<DoubleVector2>>();

        // slideTime (the point's slide-in animation) and xScrollTo (where the drawn view scrolls to)
        // only shape the drawing. The package needs the category authored first; here it is made on
        // its first point, as scenes are not authored.
        public void AddPointToCategoryRealtime(string category, double x, double y, double slideTime = 0, double xScrollTo = double.NegativeInfinity)
        {
            if (!categories.TryGetValue(category, out List<DoubleVector2> points)) categories[category] = points = new List<DoubleVector2>();
            points.Add(new DoubleVector2(x, y));
        }

        // A date is charted as seconds since 1970-01-01 UTC.
        public void AddPointToCategoryRealtime(string category, DateTime x, double y, double slideTime = 0, double xScrollTo = double.NegativeInfinity)
            => AddPointToCategoryRealtime(category, (x.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds, y, slideTime, xScrollTo);

        public int GetPointCount(string category) => categories.TryGetValue(category, out List<DoubleVector2> points) ? points.Count : 0;
    }
}
