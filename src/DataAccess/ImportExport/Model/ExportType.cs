/*
 * Whether an import file holds fields or reports.
 */
namespace DataAccess.ImportExport.Model;

public enum ExportType
{
    Report,
    Field
}
