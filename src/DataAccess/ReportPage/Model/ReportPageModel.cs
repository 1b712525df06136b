namespace DataAccess.ReportPage.Model;

/// <summary>
/// A page that shows reports, in the order of ReportIds, under a name and an icon.
/// </summary>
public class ReportPageModel
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public int IconId { get; set; }
    public List<int> ReportIds { get; set; } = new();
}
