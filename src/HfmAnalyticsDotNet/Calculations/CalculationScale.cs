/*
 * The length of each period that a report's range is cut into.
 */
namespace HfmAnalyticsDotNet.Calculations;

public enum CalculationScale
{
    Month,
    Quarter,
    Year
}
