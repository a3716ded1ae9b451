/*
 * Lists chart kinds, each tagged through its Description attribute with a chart-type string.
 */
using System.ComponentModel;

namespace GarviTor.Connect.Dashboard
{
    public enum NGXChartTypes
    {
        [Description("bubble-chart")] BubbleChart,
        [Description("bar-vertical-2d")] BarChart,
        [Description("line-chart")] LineChart
    }
}
