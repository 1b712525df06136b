/*
 * Import and export operations: importing a zipped file of fields or reports, building export JSON
 * by ids or from given models, and cleaning stored names.
 */
using DataAccess.Fields.Model;
using DataAccess.ImportExport.Model;
using DataAccess.Reports.Model;

namespace DataAccess.ImportExport;

public interface IImportExportFunctions
{
    /// <summary>
    /// exportType says whether the file holds fields or reports; copyFields applies only to
    /// reports.
    /// </summary>
    Task ImportHreFile(Stream stream, ExportType exportType, bool copyFields);
    Task<DownloadExportDataModel> GetExportReportData(List<int> reportIds, List<int>? removeAfterExportIds);
    Task<DownloadExportDataModel> GetExportReportData(List<ReportModel> reports);
    Task<DownloadExportDataModel> GetExportFieldData(List<int> fieldIds, List<int>? removeAfterExportIds);
    Task<DownloadExportDataModel> GetExportFieldData(List<FieldModel> fields);
    Task<int> CleanNamingOfReportAndFields();
}
