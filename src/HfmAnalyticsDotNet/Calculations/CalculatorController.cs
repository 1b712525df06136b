/*
 * Turns a report's fields into a table of values, with one column per period of a date range cut
 * by month, quarter or year. Values produces each field's numbers: it recurses through formula
 * parts and group children and shares results through a dictionary that lives for one call. For
 * plain fields it asks the period functions once per period. Pre-calculation runs every report
 * over each of its timespans and keeps the results in a concurrent dictionary, which later calls
 * with the same report, range and scale answer from.
 */
using System.Collections.Concurrent;
using DataAccess.Fields;
using DataAccess.Fields.Model;
using DataAccess.Periods;
using DataAccess.Reports;
using HfmAnalyticsDotNet.GlobalModel;

namespace HfmAnalyticsDotNet.Calculations;

/// <summary>
/// Calculates the values of a report's fields in each period of a range, and keeps the results of
/// the pre-calculation.
/// </summary>
public class CalculatorController
{
    private readonly IReportFunctions _reportFunctions;
    private readonly IFieldFunctions _fieldFunctions;
    private readonly IPeriodFunctions _periodFunctions;
    /// <summary>
    /// Keyed by report id, start, end and scale. Entries are written only by pre-calculation and
    /// replaced when the same key is pre-calculated again.
    /// </summary>
    private readonly ConcurrentDictionary<(int, DateOnly, DateOnly, CalculationScale), ReportWithValues> _preCalculated = new();

    public CalculatorController(IReportFunctions reportFunctions, IFieldFunctions fieldFunctions, IPeriodFunctions periodFunctions)
    {
        _reportFunctions = reportFunctions;
        _fieldFunctions = fieldFunctions;
        _periodFunctions = periodFunctions;
    }

    /// <summary>
    /// Calculates the last months up to the end of this month.
    /// </summary>
    public Task<ReportWithValues> CalculateReport(int reportId, bool preCalculation = false, int months = 6,
        CalculationScale scale = CalculationScale.Month)
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        var thisMonth = new DateOnly(today.Year, today.Month, 1);
        // For example, months = 6 runs from the first day of the month five months back to the
        // last day of this month; months = 1 covers only this month.
        return CalculateReport(reportId, preCalculation, thisMonth.AddMonths(1 - months), thisMonth.AddMonths(1).AddDays(-1), scale);
    }

    /// <summary>
    /// With preCalculation the result is calculated and kept; without it a kept result of the same
    /// report, range and scale is answered where there is one.
    /// </summary>
    public async Task<ReportWithValues> CalculateReport(int reportId, bool preCalculation, DateOnly start, DateOnly end,
        CalculationScale scale)
    {
        var key = (reportId, start, end, scale);
        // The key includes start and end, so a result kept by the months overload stops matching
        // once the current month, and with it the range, changes.
        if (!preCalculation && _preCalculated.TryGetValue(key, out var kept))
            return kept;

        var report = await _reportFunctions.GetReportById(reportId);
        var periods = Period.Cut(start, end, scale);
        // This dictionary is shared by all fields of this call, so a field used as several formula
        // parts or report rows is calculated once per period set.
        var known = new Dictionary<(int, DateOnly?), decimal?[]>();
        var rows = new List<ReportTableFormat>();
        foreach (var field in report.Fields)
        {
            // Rows follow the report's field order.
            var values = await Values(field, periods, scale, known);
            // Each row maps period labels to values, pairing the i-th period with the i-th value.
            rows.Add(new ReportTableFormat
            {
                FieldId = field.Id, Name = field.Name, Type = field.Type, CustomRow = field.CustomRow,
                Values = periods.Zip(values).ToDictionary(value => value.First.Label, value => value.Second)
            });
        }

        var result = new ReportWithValues(periods.Select(period => period.Label).ToList(), rows);
        // Only pre-calculation stores its result; a normal call that finds nothing kept computes a
        // fresh result and does not store it.
        if (preCalculation)
            _preCalculated[key] = result;
        return result;
    }

    /// <summary>
    /// Pre-calculates the report monthly for each of its timespans and the global ones.
    /// </summary>
    public async Task PreCalcReport(int reportId)
    {
        foreach (var timespan in await _reportFunctions.GetTimespansByReportIdWithGlobals(reportId))
            await CalculateReport(reportId, true, timespan.Months, CalculationScale.Month);
    }

    public async Task StartPreCalculation()
    {
        // Reports are pre-calculated one after another.
        foreach (var report in await _reportFunctions.GetReports())
            await PreCalcReport(report.Id);
    }

    /// <summary>
    /// The field's value in each period; with PreviousValue the value one scale unit earlier.
    /// </summary>
    private async Task<decimal?[]> Values(FieldModel field, List<Period> periods, CalculationScale scale,
        Dictionary<(int, DateOnly?), decimal?[]> known)
    {
        // The periods are shifted before the cache lookup, so previous values get their own key. A
        // formula part or child that also has PreviousValue shifts again from these periods, so
        // the shifts add up.
        if (field.PreviousValue)
            periods = periods.Select(period => period.Shift(-Period.Months(scale))).ToList();
        // The key is the field and the start of its first period; with no periods the start is
        // null.
        var key = (field.Id, periods.FirstOrDefault()?.Start);
        if (known.TryGetValue(key, out var values))
            return values;

        var details = await _fieldFunctions.GetFieldWithDetails(field);
        switch (details)
        {
            case FieldTypeZeroModel zero:
                var parts = new List<(string? Operator, decimal?[] Values)>();
                foreach (var part in zero.FormularValues)
                    parts.Add((part.Operator, await Values(await _fieldFunctions.GetFieldById(part.FieldId), periods, scale, known)));
                values = periods.Select((_, index) => Formula(parts, index)).ToArray();
                if (zero.Cumulate)
                {
                    // Builds a running total that counts missing values as 0: [5, null, 3] becomes
                    // [5, 5, 8].
                    decimal? total = 0;
                    for (var index = 0; index < values.Length; index++)
                        values[index] = total += values[index] ?? 0;
                }
                break;
            case FieldTypeEightModel eight:
                var childValues = new List<decimal?[]>();
                foreach (var child in eight.Childs)
                    childValues.Add(await Values(child, periods, scale, known));
                // With DisplaySum, each period is the sum of the children, and the LINQ Sum skips
                // null values. Without it the group row has no values, though its children are
                // still calculated into the shared dictionary.
                values = periods.Select((_, index) => eight.DisplaySum ? childValues.Sum(child => child[index]) : null).ToArray();
                break;
            default:
                // Plain fields make one query per period, in order.
                values = new decimal?[periods.Count];
                for (var index = 0; index < periods.Count; index++)
                    values[index] = await PeriodValue(details, periods[index]);
                break;
        }

        return known[key] = values;
    }

    /// <summary>
    /// The first part's value, then each next part applied with its operator; a missing value
    /// counts 0 and a division by 0 gives no value.
    /// </summary>
    private static decimal? Formula(List<(string? Operator, decimal?[] Values)> parts, int index)
    {
        // A formula with no parts has no value.
        if (parts.Count == 0)
            return null;
        // The first part's operator is ignored, and an operator other than -, * or / adds. For
        // example, 10, then "-" 4, then "/" 2 gives 3. Once a division by 0 gives null, every
        // later step stays null.
        decimal? result = parts[0].Values[index] ?? 0;
        foreach (var (op, values) in parts.Skip(1))
        {
            var value = values[index] ?? 0;
            result = op switch
            {
                "-" => result - value,
                "*" => result * value,
                "/" => value == 0 ? null : result / value,
                _ => result + value
            };
        }
        return result;
    }

    /// <summary>
    /// Type 1 gives its fixed value in every period. Type 5 sums the values stored under the
    /// field's own id. Type 6 splits its id list on commas and skips blanks, so "3, 5,,8" reads 3,
    /// 5 and 8, and a non-number there throws. Other types give no value.
    /// </summary>
    private async Task<decimal?> PeriodValue(FieldModel field, Period period) => field switch
    {
        FieldTypeOneModel one => one.Value,
        FieldTypeTwoModel two => await _periodFunctions.GetSubCategorySum(two.Value, period.Start, period.End),
        FieldTypeThreeModel three => await _periodFunctions.GetMainCategorySum(three.Value, period.Start, period.End),
        FieldTypeFourModel four => await _periodFunctions.GetIndustrySegmentSum(four.Value, period.Start, period.End),
        FieldTypeFiveModel five => await _periodFunctions.GetCustomValuesSum(five.Id, period.Start, period.End),
        FieldTypeSixModel six => await _periodFunctions.GetBankAccountsSum(
            six.IdKonten.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(int.Parse),
            period.Start, period.End),
        _ => null
    };
}
