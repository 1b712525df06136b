namespace DataAccess.Periods;

/// <summary>
/// The database sums of one period, from its first to its last day.
/// </summary>
public interface IPeriodFunctions
{
    Task<decimal> GetSubCategorySum(int subCategoryId, DateOnly start, DateOnly end);
    Task<decimal> GetMainCategorySum(int mainCategoryId, DateOnly start, DateOnly end);
    Task<decimal> GetIndustrySegmentSum(int industrySegmentId, DateOnly start, DateOnly end);
    Task<decimal> GetBankAccountsSum(IEnumerable<int> bankAccountIds, DateOnly start, DateOnly end);
    Task<decimal> GetCustomValuesSum(int fieldId, DateOnly start, DateOnly end);
}
