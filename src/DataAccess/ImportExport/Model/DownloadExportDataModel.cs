namespace DataAccess.ImportExport.Model;

/// <summary>
/// The JSON of an export and the name that its zip entry and its download share.
/// </summary>
public class DownloadExportDataModel
{
    public string JsonData { get; set; } = "";
    public string FileName { get; set; } = "";
}
