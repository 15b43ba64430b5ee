// Stand-in for the Chart And Graph package types that src's copies of its internal interfaces
// (src/ChartAndGraph) name: the sparse data source behind pie, radar and pyramid data, radar chart
// data with its per-category data, and the chart's internal-use contract. src only names them, so
// they carry no members.
namespace ChartAndGraph
{
    public interface IInternalUse { }

    public class ChartSparseDataSource { }

    public class RadarChartData
    {
        public class CategoryData { }
    }
}
