/*
 * Report operations: reading, creating and deleting reports and managing the order of their
 * timespans.
 */
using DataAccess.Reports.Model;

namespace DataAccess.Reports;

public interface IReportFunctions
{
    Task<List<ReportModel>> GetReports();
    Task<ReportModel> GetReportById(int reportId);
    Task<ReportModel> CreateReport(string name, string description, IEnumerable<int> fieldIds);
    Task DeleteReport(int reportId);
    Task DeleteAllReports();
    Task<List<ReportTimespan>> GetTimespansByReportIdWithGlobals(int reportId);
    Task ClearCurrentTimespanOrderOfReport(int reportId);
    Task SaveNewTimespanOrderRow(int reportId, int timespanId, int position);
}
