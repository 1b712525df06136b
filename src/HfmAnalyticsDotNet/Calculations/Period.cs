namespace HfmAnalyticsDotNet.Calculations;

/// <summary>
/// One column of a calculated report: a calendar month, quarter or year, clipped to the range.
/// </summary>
public record Period(string Label, DateOnly Start, DateOnly End)
{
    public static int Months(CalculationScale scale) => scale switch
    {
        CalculationScale.Month => 1,
        CalculationScale.Quarter => 3,
        _ => 12
    };

    /// <summary>
    /// Cuts [start, end] at the calendar units of the scale.
    /// </summary>
    public static List<Period> Cut(DateOnly start, DateOnly end, CalculationScale scale)
    {
        var periods = new List<Period>();
        var firstMonth = scale switch
        {
            CalculationScale.Month => start.Month,
            CalculationScale.Quarter => (start.Month - 1) / 3 * 3 + 1,
            _ => 1
        };
        for (var unit = new DateOnly(start.Year, firstMonth, 1); unit <= end; unit = unit.AddMonths(Months(scale)))
        {
            var label = scale switch
            {
                CalculationScale.Month => unit.ToString("MM.yyyy"),
                CalculationScale.Quarter => $"Q{(unit.Month + 2) / 3} {unit.Year}",
                _ => unit.ToString("yyyy")
            };
            var unitEnd = unit.AddMonths(Months(scale)).AddDays(-1);
            periods.Add(new Period(label, unit < start ? start : unit, unitEnd > end ? end : unitEnd));
        }
        return periods;
    }

    /// <summary>
    /// The same period the given number of months earlier or later; an end on a month's last day
    /// stays on a month's last day.
    /// </summary>
    public Period Shift(int months) =>
        this with { Start = Start.AddMonths(months), End = End.AddDays(1).AddMonths(months).AddDays(-1) };
}
