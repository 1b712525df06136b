/*
 * Copies reports and fields through the report and field functions. CloneReport keeps the field
 * order and replaces each field with a CloneField copy only when CloneFields is set; otherwise the
 * copy links the same fields.
 */
using DataAccess.Clone.Model;
using DataAccess.Fields;
using DataAccess.Fields.Model;
using DataAccess.Reports;
using DataAccess.Reports.Model;

namespace DataAccess.Clone.Classes;

public class CloneFunctions : ICloneFunctions
{
    private readonly IReportFunctions _reportFunctions;
    private readonly IFieldFunctions _fieldFunctions;

    public CloneFunctions(IReportFunctions reportFunctions, IFieldFunctions fieldFunctions)
    {
        _reportFunctions = reportFunctions;
        _fieldFunctions = fieldFunctions;
    }

    public async Task<ReportModel> CloneReport(int reportId, CloneOptions? options)
    {
        var report = await _reportFunctions.GetReportById(reportId);
        var fieldIds = new List<int>();
        foreach (var field in report.Fields)
            fieldIds.Add(options?.CloneFields == true ? (await CloneField(field.Id, null)).Id : field.Id);

        return await _reportFunctions.CreateReport(options?.Name ?? $"{report.Name} (Kopie)", report.Description, fieldIds);
    }

    public async Task<FieldModel> CloneField(int fieldId, CloneOptions? options)
    {
        // The base row supplies the type that GetFieldWithDetails needs to load the side lists
        // CreateField copies; copied children still reference the original fields.
        var field = await _fieldFunctions.GetFieldWithDetails(await _fieldFunctions.GetFieldById(fieldId));
        field.Name = options?.Name ?? $"{field.Name} (Kopie)";
        return await _fieldFunctions.CreateField(field);
    }
}
