/*
 * Reads the three-level category tree and turns categories into report fields. GetFullCategoryTree
 * loads each level with one query and nests the rows in memory by parent id. The three search
 * variants take that tree and, through SortedTree and MoveFirst, move the branch holding the
 * searched id to the front of each level. CategoriesToFields hands category rows to
 * IFieldFunctions so each category gets a field whose type matches its level.
 */
using DataAccess.Category.Model;
using DataAccess.Fields;
using DataAccess.Fields.Model;

namespace DataAccess.Category.Classes;

public class CategoryFunctions : ICategoryFunctions
{
    private readonly SqlDataAccess _db;
    private readonly IFieldFunctions _fieldFunctions;

    public CategoryFunctions(SqlDataAccess db, IFieldFunctions fieldFunctions)
    {
        _db = db;
        _fieldFunctions = fieldFunctions;
    }

    /// <summary>
    /// Nesting happens in memory, so a main category whose segment id matches no segment, or a sub
    /// category whose main id matches none, is left out; each list keeps the Id order of its query.
    /// </summary>
    public async Task<CategoryTreeModel> GetFullCategoryTree()
    {
        var segments = await GetIndustrySegments();
        var mains = await _db.LoadData<(int SegmentId, int Id, string Name)>(
            "SELECT IndustrySegmentId, Id, Name FROM main_categories ORDER BY Id");
        var subs = await _db.LoadData<(int MainId, int Id, string Name)>(
            "SELECT MainCategoryId, Id, Name FROM sub_categories ORDER BY Id");
        foreach (var segment in segments)
        {
            segment.MainCategories = mains.Where(main => main.SegmentId == segment.Id)
                .Select(main => new MainCategory
                {
                    Id = main.Id, Name = main.Name,
                    SubCategories = subs.Where(sub => sub.MainId == main.Id)
                        .Select(sub => new SubCategory { Id = sub.Id, Name = sub.Name }).ToList()
                }).ToList();
        }
        return new CategoryTreeModel { IndustrySegments = segments };
    }

    /// <summary>
    /// The predicates reorder while they test: for each segment MoveFirst runs over its main
    /// categories, and for each main over its sub categories. Example: sub 9 under main 5 in
    /// segment 2 of segments [1, 2, 3] gives [2, 1, 3], with main 5 first in segment 2 and sub 9
    /// first in main 5.
    /// </summary>
    public Task<CategoryTreeModel> GetCategoryTreeSortedBySubCategoryIdSearch(int subCategoryId) =>
        SortedTree(segment => MoveFirst(segment.MainCategories,
            main => MoveFirst(main.SubCategories, sub => sub.Id == subCategoryId)), subCategoryId);

    public Task<CategoryTreeModel> GetCategoryTreeSortedByMainCategoryIdSearch(int mainCategoryId) =>
        SortedTree(segment => MoveFirst(segment.MainCategories, main => main.Id == mainCategoryId), mainCategoryId);

    public Task<CategoryTreeModel> GetCategoryTreeSortedByIndustrySegmentIdSearch(int industrySegmentId) =>
        SortedTree(segment => segment.Id == industrySegmentId, industrySegmentId);

    public Task<List<IndustrySegment>> GetIndustrySegments() =>
        _db.LoadData<IndustrySegment>("SELECT Id, Name FROM industry_segments ORDER BY Id");

    public Task<List<MainCategory>> GetMainCategories(string industrySegmentName) =>
        _db.LoadData<MainCategory>(
            "SELECT m.Id, m.Name FROM main_categories m JOIN industry_segments s ON s.Id = m.IndustrySegmentId " +
            "WHERE s.Name = @industrySegmentName ORDER BY m.Id", new { industrySegmentName });

    public Task<List<SubCategory>> GetSubCategories(string industrySegmentName, string mainCategoryName) =>
        _db.LoadData<SubCategory>(
            "SELECT c.Id, c.Name FROM sub_categories c JOIN main_categories m ON m.Id = c.MainCategoryId " +
            "JOIN industry_segments s ON s.Id = m.IndustrySegmentId " +
            "WHERE s.Name = @industrySegmentName AND m.Name = @mainCategoryName ORDER BY c.Id",
            new { industrySegmentName, mainCategoryName });

    /// <summary>
    /// Creates a field for each category that has none of its type and value: type 4 for an
    /// industry segment, 3 for a main category, 2 for a sub category.
    /// </summary>
    public async Task<List<FieldModel>> CategoriesToFields()
    {
        var created = new List<FieldModel>();
        foreach (var (table, type) in new[] { ("industry_segments", 4), ("main_categories", 3), ("sub_categories", 2) })
        {
            // Every level loads into SubCategory because only Id and Name are needed; NOT EXISTS
            // skips categories that already have a field of this type whose Value is their Id, so
            // a second run creates nothing for them.
            var categories = await _db.LoadData<SubCategory>(
                $"SELECT c.Id, c.Name FROM {table} c WHERE NOT EXISTS " +
                "(SELECT 1 FROM fields f WHERE f.Type = @type AND f.Value = c.Id) ORDER BY c.Id", new { type });
            foreach (var category in categories)
            {
                // Each field gets the category's Name, an empty description and custom row,
                // previousValue false and the category Id as Value, which is what the check above
                // matches.
                created.Add(type switch
                {
                    4 => await _fieldFunctions.CreateFieldTypeFour(category.Name, "", "", false, category.Id),
                    3 => await _fieldFunctions.CreateFieldTypeThree(category.Name, "", "", false, category.Id),
                    _ => await _fieldFunctions.CreateFieldTypeTwo(category.Name, "", "", false, category.Id)
                });
            }
        }
        return created;
    }

    /// <summary>
    /// The full tree with the industry segment that holds the searched id moved first; holds moves
    /// the matching branch first inside a segment and answers whether the segment has it.
    /// </summary>
    private async Task<CategoryTreeModel> SortedTree(Func<IndustrySegment, bool> holds, int id)
    {
        var tree = await GetFullCategoryTree();
        // MoveFirst stops at the first segment whose predicate holds, so only the first matching
        // branch moves; if none holds, the tree is dropped and the id goes into the exception
        // message.
        if (!MoveFirst(tree.IndustrySegments, holds))
            throw new ArgumentException($"No category has the id {id}.");
        return tree;
    }

    /// <summary>
    /// On a match the first matching item is removed and reinserted at index 0 while the rest keep
    /// their order; with no match the list stays unchanged and false comes back. Example: [a, b, c]
    /// with b matching becomes [b, a, c].
    /// </summary>
    private static bool MoveFirst<T>(List<T> list, Func<T, bool> holds)
    {
        var index = list.FindIndex(item => holds(item));
        if (index < 0)
            return false;
        var item = list[index];
        list.RemoveAt(index);
        list.Insert(0, item);
        return true;
    }
}
