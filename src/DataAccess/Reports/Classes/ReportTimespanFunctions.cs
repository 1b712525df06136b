/*
 * Reads and writes the timespans a report is shown for, and the report's own order of them in
 * report_timespan_order. Rows without a position sort after positioned ones. For example,
 * timespans 1, 2 and 3 with positions 0 for 3 and 1 for 1 read in the order 3, 1, 2.
 */
using DataAccess.Reports.Model;

namespace DataAccess.Reports.Classes;

public class ReportTimespanFunctions : IReportTimespanFunctions
{
    private readonly SqlDataAccess _db;

    public ReportTimespanFunctions(SqlDataAccess db)
    {
        _db = db;
    }

    /// <summary>
    /// The report's and the global timespans: those with a saved position in that order, then the
    /// others by id.
    /// </summary>
    public Task<List<ReportTimespan>> GetTimespansByReportIdWithGlobals(int reportId) =>
        _db.LoadData<ReportTimespan>(
            "SELECT t.* FROM report_timespans t " +
            "LEFT JOIN report_timespan_order o ON o.TimespanId = t.Id AND o.ReportId = @reportId " +
            "WHERE t.ReportId = @reportId OR t.ReportId IS NULL ORDER BY o.Position IS NULL, o.Position, t.Id",
            new { reportId });

    /// <summary>
    /// Removes only this report's order rows; the timespans themselves stay.
    /// </summary>
    public Task ClearCurrentTimespanOrderOfReport(int reportId) =>
        _db.SaveData("DELETE FROM report_timespan_order WHERE ReportId = @reportId", new { reportId });

    public Task SaveNewTimespanOrderRow(int reportId, int timespanId, int position) =>
        _db.SaveData("INSERT INTO report_timespan_order (ReportId, TimespanId, Position) VALUES (@reportId, @timespanId, @position)",
            new { reportId, timespanId, position });
}
