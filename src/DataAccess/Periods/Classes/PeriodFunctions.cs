/*
 * Sums amounts over one date range in the database. It sums transactions filtered by sub category,
 * main category, industry segment or bank accounts, or a field's own stored values. Every sum runs
 * through Sum, which passes the id and the range as parameters and reads the single result row.
 */
namespace DataAccess.Periods.Classes;

public class PeriodFunctions : IPeriodFunctions
{
    /// <summary>
    /// This shared query head ends in AND, and each caller appends its filter. The left joins reach
    /// the main category through the sub category. A transaction without a sub category matches no
    /// category filter but still counts for bank accounts. COALESCE turns a range with no rows into
    /// 0.
    /// </summary>
    private const string TransactionSum =
        "SELECT COALESCE(SUM(t.Amount), 0) FROM transactions t " +
        "LEFT JOIN sub_categories c ON c.Id = t.SubCategoryId LEFT JOIN main_categories m ON m.Id = c.MainCategoryId " +
        "WHERE t.BookingDate BETWEEN @start AND @end AND ";

    private readonly SqlDataAccess _db;

    public PeriodFunctions(SqlDataAccess db)
    {
        _db = db;
    }

    public Task<decimal> GetSubCategorySum(int subCategoryId, DateOnly start, DateOnly end) =>
        Sum(TransactionSum + "t.SubCategoryId = @id", subCategoryId, start, end);

    public Task<decimal> GetMainCategorySum(int mainCategoryId, DateOnly start, DateOnly end) =>
        Sum(TransactionSum + "c.MainCategoryId = @id", mainCategoryId, start, end);

    public Task<decimal> GetIndustrySegmentSum(int industrySegmentId, DateOnly start, DateOnly end) =>
        Sum(TransactionSum + "m.IndustrySegmentId = @id", industrySegmentId, start, end);

    /// <summary>
    /// Dapper expands the id list for IN; for example, [3, 5] becomes two parameters.
    /// </summary>
    public Task<decimal> GetBankAccountsSum(IEnumerable<int> bankAccountIds, DateOnly start, DateOnly end) =>
        Sum(TransactionSum + "t.BankAccountId IN @id", bankAccountIds, start, end);

    public Task<decimal> GetCustomValuesSum(int fieldId, DateOnly start, DateOnly end) =>
        Sum("SELECT COALESCE(SUM(Value), 0) FROM field_values WHERE Date BETWEEN @start AND @end AND FieldId = @id", fieldId, start, end);

    /// <summary>
    /// Both dates become midnight DateTimes, and BETWEEN includes both ends. An aggregate returns
    /// one row, which Single reads.
    /// </summary>
    private async Task<decimal> Sum<TId>(string sql, TId id, DateOnly start, DateOnly end) =>
        (await _db.LoadData<decimal>(sql, new
        {
            id,
            start = start.ToDateTime(TimeOnly.MinValue),
            end = end.ToDateTime(TimeOnly.MinValue)
        })).Single();
}
