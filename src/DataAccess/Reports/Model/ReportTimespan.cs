namespace DataAccess.Reports.Model;

/// <summary>
/// A range of months that a report is shown for; without a ReportId it is global.
/// </summary>
public class ReportTimespan
{
    public int Id { get; set; }
    public int? ReportId { get; set; }
    public string Name { get; set; } = "";
    public int Months { get; set; }
}
