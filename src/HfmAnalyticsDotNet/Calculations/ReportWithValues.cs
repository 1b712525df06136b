/*
 * Holds a report's period labels and calculated rows, and serves them in three shapes. The table
 * gets every row unchanged. The line chart gets the labels plus the rows of the chosen fields. The
 * pie chart gets one summed value for each chosen row.
 */
using HfmAnalyticsDotNet.GlobalModel;

namespace HfmAnalyticsDotNet.Calculations;

/// <summary>
/// A calculated report: a row of values for each of its fields, one value a period.
/// </summary>
public class ReportWithValues
{
    private readonly List<string> _labels;
    private readonly List<ReportTableFormat> _rows;

    public ReportWithValues(List<string> labels, List<ReportTableFormat> rows)
    {
        _labels = labels;
        _rows = rows;
    }

    public Task<List<ReportTableFormat>> FormatForTable() => Task.FromResult(_rows);

    public ReportLineFormat FormatForLine(List<DashboardFieldParam> fields) =>
        new() { Labels = _labels, Lines = Chosen(fields).ToList() };

    /// <summary>
    /// Sum over decimal? skips nulls, so an all-null row such as a headline gives 0, not null.
    /// </summary>
    public List<ReportPieFormat> FormatForPie(List<DashboardFieldParam> fields) =>
        Chosen(fields).Select(row => new ReportPieFormat { FieldId = row.FieldId, Name = row.Name, Value = row.Values.Values.Sum() })
            .ToList();

    /// <summary>
    /// Rows come out in the order of the given fields, not in report order. A field listed twice
    /// yields its row twice, and an id with no row yields nothing.
    /// </summary>
    private IEnumerable<ReportTableFormat> Chosen(List<DashboardFieldParam> fields) =>
        fields.SelectMany(field => _rows.Where(row => row.FieldId == field.FieldId));
}
