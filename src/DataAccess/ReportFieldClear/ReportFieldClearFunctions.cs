/*
 * Deletes reports and fields in bulk by forwarding to the report and field functions.
 */
using DataAccess.Fields;
using DataAccess.Reports;

namespace DataAccess.ReportFieldClear;

/// <summary>
/// Deletes all reports, all fields, or both.
/// </summary>
public class ReportFieldClearFunctions
{
    private readonly IReportFunctions _reportFunctions;
    private readonly IFieldFunctions _fieldFunctions;

    public ReportFieldClearFunctions(IReportFunctions reportFunctions, IFieldFunctions fieldFunctions)
    {
        _reportFunctions = reportFunctions;
        _fieldFunctions = fieldFunctions;
    }

    /// <summary>
    /// Reports are deleted before fields, and each step is awaited, so the second starts only after
    /// the first has finished.
    /// </summary>
    public async Task DeleteAllReportAndFields()
    {
        await DeleteAllReports();
        await DeleteAllFields();
    }

    public Task DeleteAllReports() => _reportFunctions.DeleteAllReports();

    public Task DeleteAllFields() => _fieldFunctions.DeleteAllFields();
}
