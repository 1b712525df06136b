/*
 * Checks the category endpoints against categories inserted straight into the database. Names with
 * a unique suffix keep lookups by name apart from rows left by other tests and runs. The file also
 * covers turning categories into fields, listing bank accounts and applying rules.
 */
using DataAccess.BankAccounts.Model;
using DataAccess.Category.Model;
using DataAccess.Fields.Model;
using DataAccess.Rules.Model;

namespace WebApi.Tests;

public class CategoryTests
{
    private const string Url = "/api/v2/Category";

    /// <summary>
    /// Answers the generated name together with the new segment's id.
    /// </summary>
    private static async Task<(string Name, int Id)> NewSegment()
    {
        var name = Api.Unique("S");
        return (name, await Api.Insert("INSERT INTO industry_segments (Name) VALUES (@name)", new { name }));
    }

    private static Task<int> NewMain(int segment, string name) => Api.Insert("INSERT INTO main_categories (IndustrySegmentId, Name) VALUES (@segment, @name)", new { segment, name });
    private static Task<int> NewSub(int main, string name) => Api.Insert("INSERT INTO sub_categories (MainCategoryId, Name) VALUES (@main, @name)", new { main, name });

    [Fact]
    public async Task AnswersTheTreeItsSearchesAndTheLists()
    {
        var (_, first) = await NewSegment();
        await NewSub(await NewMain(first, "M1"), "C1");
        // The second segment holds one main category, M2, with the sub categories C2 and C3.
        var (name, second) = await NewSegment();
        var main = await NewMain(second, "M2");
        var (sub, searched) = (await NewSub(main, "C2"), await NewSub(main, "C3"));

        var full = await Api.Get<CategoryTreeModel>($"{Url}/GetFullCategoryTree");
        // In the full tree the sub categories come in insertion order under the single main
        // category.
        Assert.Equal(new[] { sub, searched }, full.IndustrySegments.Single(s => s.Id == second).MainCategories.Single().SubCategories.Select(c => c.Id));

        var bySub = await Api.Get<CategoryTreeModel>($"{Url}/GetCategoryTreeSortedBySubCategoryIdSearch?subCategoryId={searched}");
        // The search puts the searched segment first, and its first sub category is C3 even though
        // C2 was inserted earlier.
        Assert.Equal((second, searched), (bySub.IndustrySegments[0].Id, bySub.IndustrySegments[0].MainCategories[0].SubCategories[0].Id));
        // The main category search takes its id as bhId, and the segment search takes it as id.
        Assert.Equal(second, (await Api.Get<CategoryTreeModel>($"{Url}/GetCategoryTreeSortedByMainCategoryIdSearch?bhId={main}")).IndustrySegments[0].Id);
        Assert.Equal(second, (await Api.Get<CategoryTreeModel>($"{Url}/GetCategoryTreeSortedByIndustrySegmentIdSearch?id={second}")).IndustrySegments[0].Id);
        // An unknown sub category id gives a failing status.
        Assert.False((await Api.Send(HttpMethod.Get, $"{Url}/GetCategoryTreeSortedBySubCategoryIdSearch?subCategoryId=0")).IsSuccessStatusCode);

        Assert.Contains(await Api.Get<List<IndustrySegment>>($"{Url}/GetIndustrySegments"), s => s.Id == first);
        // The lists are filtered by the unique segment name, so only this test's main category is
        // returned.
        Assert.Equal(new[] { main }, (await Api.Get<List<MainCategory>>($"{Url}/GetMainCategories?industrySegmentName={name}")).Select(m => m.Id));
        Assert.Equal(new[] { sub, searched }, (await Api.Get<List<SubCategory>>($"{Url}/GetSubCategories?industrySegmentName={name}&mainCategoryName=M2")).Select(c => c.Id));
    }

    [Fact]
    public async Task CreatesAFieldForEachCategoryOnce()
    {
        var (name, segment) = await NewSegment();
        var sub = await NewSub(await NewMain(segment, "M"), "C");

        var created = await Api.Post<List<FieldModel>>($"{Url}/CategoriesToFields");
        // The first call creates a type 4 field named after the new segment.
        Assert.Contains(created, field => field.Type == 4 && field.Name == name);
        // A second call creates nothing, because every category already has its field.
        Assert.Empty(await Api.Post<List<FieldModel>>($"{Url}/CategoriesToFields"));
        // Exactly one type 2 field points at the sub category, and it carries the sub category's
        // name.
        Assert.Equal(new[] { "C" }, await Api.Db.LoadData<string>("SELECT Name FROM fields WHERE Type = 2 AND Value = @sub", new { sub }));
    }

    [Fact]
    public async Task ListsBankAccounts()
    {
        var id = await Api.Insert("INSERT INTO bank_accounts (Name, Iban) VALUES ('Giro', 'DE99')");
        Assert.Contains(await Api.Get<List<BankAccount>>("/api/v2/BankAccount/GetBankAccounts"), a => a.Id == id && a.Iban == "DE99");
    }

    [Fact]
    public async Task EnforcesRulesOnUncategorizedTransactionsOnly()
    {
        var (_, segment) = await NewSegment();
        var main = await NewMain(segment, "M");
        var (ruled, other) = (await NewSub(main, "Rent"), await NewSub(main, "Other"));
        var text = Api.Unique("landlord");
        var ruleId = await Api.Insert("INSERT INTO rules (SearchText, SubCategoryId) VALUES (@text, @ruled)", new { text, ruled });
        var account = await Api.Insert("INSERT INTO bank_accounts (Name, Iban) VALUES ('A', 'DE00')");
        const string insert = "INSERT INTO transactions (BankAccountId, BookingDate, Amount, Purpose, SubCategoryId) VALUES (@account, '2024-01-01', 1, @purpose, @category)";
        // The rule text appears inside a longer purpose here, and the transaction has no category.
        var open = await Api.Insert(insert, new { account, purpose = $"to {text} jan", category = (int?)null });
        // This purpose equals the rule text, but the transaction already has a category.
        var done = await Api.Insert(insert, new { account, purpose = text, category = (int?)other });

        Assert.Contains(await Api.Get<List<Rule>>("/api/v2/Rules/GetAll"), rule => rule.Id == ruleId && rule.SubCategoryId == ruled);
        Assert.True((await Api.Send(HttpMethod.Patch, "/api/v2/Rules/EnforceRules")).IsSuccessStatusCode);
        var categories = await Api.Db.LoadData<int>("SELECT SubCategoryId FROM transactions WHERE Id IN (@open, @done) ORDER BY Id", new { open, done });
        // The substring match sets the open transaction to the ruled category, while the
        // categorized one keeps its own. Ordering by id matches the insert order.
        Assert.Equal(new[] { ruled, other }, categories);
    }
}
