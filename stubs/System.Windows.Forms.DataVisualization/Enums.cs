// Stands in for the .NET Framework chart control (System.Windows.Forms.DataVisualization), which Mono
// ships only as an empty shell: the enumerations the program's charts use, with the Framework's values.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Line = 3,
        Spline = 4,
        Column = 10,
    }

    public enum ChartDashStyle
    {
        NotSet = 0,
        Dash = 1,
        Solid = 5,
    }

    public enum AxisEnabled
    {
        Auto = 0,
        True = 1,
        False = 2,
    }

    public enum ChartImageWrapMode
    {
        Tile = 0,
        Scaled = 4,
    }
}
