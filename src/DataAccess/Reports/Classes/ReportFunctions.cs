/*
 * Manages reports in the reports table and their ordered field links in report_fields. Each
 * report's fields are loaded through the field functions. Timespan calls go to the timespan
 * functions, after a check that the report exists. CreateReport writes the report, then its links,
 * then re-reads it, so callers get the stored form.
 */
using DataAccess.Fields;
using DataAccess.Reports.Model;

namespace DataAccess.Reports.Classes;

public class ReportFunctions : IReportFunctions
{
    private readonly SqlDataAccess _db;
    private readonly IReportTimespanFunctions _timespanFunctions;
    private readonly IFieldFunctions _fieldFunctions;

    public ReportFunctions(SqlDataAccess db, IReportTimespanFunctions timespanFunctions, IFieldFunctions fieldFunctions)
    {
        _db = db;
        _timespanFunctions = timespanFunctions;
        _fieldFunctions = fieldFunctions;
    }

    public async Task<List<ReportModel>> GetReports()
    {
        var reports = await _db.LoadData<ReportModel>("SELECT Id, Name, Description FROM reports ORDER BY Id");
        foreach (var report in reports)
            report.Fields = await _fieldFunctions.GetFieldsByReportId(report.Id);
        return reports;
    }

    public async Task<ReportModel> GetReportById(int reportId)
    {
        // An unknown id throws ArgumentException rather than returning null.
        var report = (await _db.LoadData<ReportModel>("SELECT Id, Name, Description FROM reports WHERE Id = @reportId", new { reportId }))
                     .FirstOrDefault() ?? throw new ArgumentException($"Report {reportId} does not exist.");
        report.Fields = await _fieldFunctions.GetFieldsByReportId(reportId);
        return report;
    }

    public async Task<ReportModel> CreateReport(string name, string description, IEnumerable<int> fieldIds)
    {
        var reportId = await _db.InsertData("INSERT INTO reports (Name, Description) VALUES (@name, @description)", new { name, description });
        // Position is the index in fieldIds, so the report keeps their order: [12, 5] links 12 at
        // position 0 and 5 at position 1.
        await _db.SaveData("INSERT INTO report_fields (ReportId, FieldId, Position) VALUES (@reportId, @fieldId, @position)",
            fieldIds.Select((fieldId, position) => new { reportId, fieldId, position }));
        return await GetReportById(reportId);
    }

    public Task DeleteReport(int reportId) => _db.SaveData("DELETE FROM reports WHERE Id = @reportId", new { reportId });

    public Task DeleteAllReports() => _db.SaveData("DELETE FROM reports");

    public async Task<List<ReportTimespan>> GetTimespansByReportIdWithGlobals(int reportId)
    {
        // This call is made only for its check: it throws for an unknown report before any
        // timespans are read.
        await GetReportById(reportId);
        return await _timespanFunctions.GetTimespansByReportIdWithGlobals(reportId);
    }

    /// <summary>
    /// To save a new order, first clear the report's rows, then save one row per timespan with its
    /// position.
    /// </summary>
    public Task ClearCurrentTimespanOrderOfReport(int reportId) => _timespanFunctions.ClearCurrentTimespanOrderOfReport(reportId);

    public Task SaveNewTimespanOrderRow(int reportId, int timespanId, int position) =>
        _timespanFunctions.SaveNewTimespanOrderRow(reportId, timespanId, position);
}
