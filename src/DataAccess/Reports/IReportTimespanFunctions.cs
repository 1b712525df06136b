/*
 * Operations that list timespans and manage each report's timespan order.
 */
using DataAccess.Reports.Model;

namespace DataAccess.Reports;

public interface IReportTimespanFunctions
{
    Task<List<ReportTimespan>> GetTimespansByReportIdWithGlobals(int reportId);
    Task ClearCurrentTimespanOrderOfReport(int reportId);
    Task SaveNewTimespanOrderRow(int reportId, int timespanId, int position);
}
