using DataAccess.Rules.Model;

namespace DataAccess.Rules.Services;

public class RuleService
{
    private readonly SqlDataAccess _db;

    public RuleService(SqlDataAccess db)
    {
        _db = db;
    }

    public Task<List<Rule>> GetAllRules() => _db.LoadData<Rule>("SELECT * FROM rules ORDER BY Id");

    /// <summary>
    /// Applies the rules in id order to the transactions without a sub category.
    /// </summary>
    public async Task EnforceRules()
    {
        foreach (var rule in await GetAllRules())
        {
            await _db.SaveData(
                "UPDATE transactions SET SubCategoryId = @SubCategoryId WHERE SubCategoryId IS NULL AND LOCATE(@SearchText, Purpose) > 0",
                rule);
        }
    }
}
