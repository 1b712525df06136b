namespace HfmAnalyticsDotNet.GlobalModel;

/// <summary>
/// One row of a calculated report: a field and its value in each period, by period label in
/// period order.
/// </summary>
public class ReportTableFormat
{
    public int FieldId { get; set; }
    public string Name { get; set; } = "";
    public int Type { get; set; }
    public string CustomRow { get; set; } = "";
    public Dictionary<string, decimal?> Values { get; set; } = new();
}
