using DataAccess.Fields.Model;

namespace DataAccess.Reports.Model;

public class ReportModel
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";

    /// <summary>
    /// The report's fields in report order.
    /// </summary>
    public List<FieldModel> Fields { get; set; } = new();
}
