/// <summary>
/// One data set shown in a graph, named and tagged with the statistic it comes from.
/// </summary>
public class GraphData
{
    public string dataName;
    public Enums.StatisticDataType statisticDataType;
    public Enums.StatisticType statisticType;

    public GraphData(string dataName, Enums.StatisticDataType statisticDataType, Enums.StatisticType statisticType)
    {
        this.dataName = dataName;
        this.statisticDataType = statisticDataType;
        this.statisticType = statisticType;
    }
}
