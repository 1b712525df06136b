namespace HfmAnalyticsDotNet.GlobalModel;

/// <summary>
/// The period labels and the rows of the chosen fields, for a line chart.
/// </summary>
public class ReportLineFormat
{
    public List<string> Labels { get; set; } = new();
    public List<ReportTableFormat> Lines { get; set; } = new();
}
