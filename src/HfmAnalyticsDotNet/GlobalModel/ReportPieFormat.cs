namespace HfmAnalyticsDotNet.GlobalModel;

/// <summary>
/// A field and its value summed over the periods, for a pie chart.
/// </summary>
public class ReportPieFormat
{
    public int FieldId { get; set; }
    public string Name { get; set; } = "";
    public decimal? Value { get; set; }
}
