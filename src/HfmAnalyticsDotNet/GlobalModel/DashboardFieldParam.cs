namespace HfmAnalyticsDotNet.GlobalModel;

/// <summary>
/// A field that a chart shows.
/// </summary>
public class DashboardFieldParam
{
    public int FieldId { get; set; }
}
