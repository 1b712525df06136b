/*
 * Serves field data and calculated report values. Field lookups pass straight through to
 * IFieldFunctions. The report endpoints run CalculatorController.CalculateReport and then shape
 * the result for a table, a line chart or a pie chart. No action catches exceptions, so lookup,
 * date parsing or calculation failures surface through the ASP.NET Core error pipeline.
 */
using Asp.Versioning;
using DataAccess.Fields;
using DataAccess.Fields.Model;
using HfmAnalyticsDotNet.Calculations;
using HfmAnalyticsDotNet.GlobalModel;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v1;

/// <summary>
/// Two route templates map each action, so Get, for example, answers at both api/Fields/Get and
/// api/v1/Fields/Get, with the action name as the last path segment.
/// </summary>
[ApiVersion("1.0")]
[Route("api/[controller]/[action]")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class FieldsController : ControllerBase
{
    private readonly IFieldFunctions _fieldFunctions;
    private readonly CalculatorController _calculatorController;

    public FieldsController(IFieldFunctions fieldFunctions, CalculatorController calculatorController)
    {
        _fieldFunctions = fieldFunctions;
        _calculatorController = calculatorController;
    }

    [HttpGet]
    public async Task<IEnumerable<FieldModel>> Get()
    {
        var fields = await _fieldFunctions.GetFields();

        return fields;
    }

    [HttpGet]
    public async Task<IEnumerable<Field>> GetSimpleFields()
    {
        var fields = await _fieldFunctions.GetSimpleFields();

        return fields;
    }

    [HttpGet]
    public async Task<FieldModel> GetById(int fieldId)
    {
        var field = await _fieldFunctions.GetFieldById(fieldId);
        return field;
    }

    /// <summary>
    /// Makes the same GetFieldById call as GetById with the same single parameter, so both actions
    /// return the same field for a given fieldId.
    /// </summary>
    [HttpGet]
    public async Task<FieldModel> GetByIdAndType(int fieldId)
    {
        var field = await _fieldFunctions.GetFieldById(fieldId);
        return field;
    }

    [HttpGet]
    public async Task<IEnumerable<FieldModel>> GetByReportId(int reportId)
    {
        var fields = await _fieldFunctions.GetFieldsByReportId(reportId);
        return fields;
    }

    /// <summary>
    /// When GetFieldTypeFiveById yields null, ASP.NET Core's default output formatters answer 204
    /// No Content instead of a JSON body; withValueProperty is forwarded unchanged and defaults to
    /// true.
    /// </summary>
    [HttpGet]
    public async Task<FieldTypeFiveModel?> GetFieldTypeFiveById(int fieldId, bool withValueProperty = true)
    {
        var field = await _fieldFunctions.GetFieldTypeFiveById(fieldId, withValueProperty);

        return field;
    }
    
    [HttpGet]
    public async Task<FieldTypeZeroModel> GetFieldTypeZeroById(int fieldId)
    {
        var field = await _fieldFunctions.GetFieldTypeZeroById(fieldId);

        return field;
    }

    [HttpGet]
    public async Task<List<ReportTableFormat>> Calc(int reportId)
    {
        // Only reportId is passed, so CalculateReport runs with its own defaults for every other
        // parameter, unlike the date-bounded actions below.
        var reportWithValues = await _calculatorController.CalculateReport(reportId);

        var calcValues = await reportWithValues.FormatForTable();

        return calcValues;
    }

    [HttpGet]
    public async Task<List<ReportTableFormat>> GetReportValues(int reportId, CalculationScale scale, string startdate,
        string enddate)
    {
        // Both dates must match d.M.yyyy exactly: a one- or two-digit day and month, dots as
        // separators and a four-digit year. Any other shape makes ParseExact throw a
        // FormatException before any calculation starts.
        var starttime = DateOnly.ParseExact(startdate, "d.M.yyyy");
        var endtime = DateOnly.ParseExact(enddate, "d.M.yyyy");
        var reportWithValues = await _calculatorController.CalculateReport(reportId, false, starttime, endtime, scale);

        var calcValues = await reportWithValues.FormatForTable();

        return calcValues;
    }

    [HttpPost]
    public async Task<ReportLineFormat> GetReportValuesLine(int reportId, CalculationScale scale, string startdate,
        string enddate, List<DashboardFieldParam> fields)
    {
        var starttime = DateOnly.ParseExact(startdate, "d.M.yyyy");
        var endtime = DateOnly.ParseExact(enddate, "d.M.yyyy");
        var reportWithValues = await _calculatorController.CalculateReport(reportId, false, starttime, endtime, scale);

        // FormatForLine is not awaited, unlike FormatForTable; it receives the posted field list
        // along with the calculated report, and its result is returned as is.
        var formatReport = reportWithValues.FormatForLine(fields);
        
        return formatReport;
    }
    
    [HttpPost]
    public async Task<List<ReportPieFormat>> GetReportValuesPie(int reportId, CalculationScale scale, string startdate,
        string enddate, List<DashboardFieldParam> fields)
    {
        var starttime = DateOnly.ParseExact(startdate, "d.M.yyyy");
        var endtime = DateOnly.ParseExact(enddate, "d.M.yyyy");
        var reportWithValues = await _calculatorController.CalculateReport(reportId, false, starttime, endtime, scale);

        var formatReport = reportWithValues.FormatForPie(fields);
        
        return formatReport;
    }
}
