/*
 * Contract for reading the category tree, its reordered search views and its name-filtered levels,
 * and for creating fields from categories; in CategoryFunctions the search methods throw
 * ArgumentException for unknown ids.
 */
using DataAccess.Category.Model;
using DataAccess.Fields.Model;

namespace DataAccess.Category;

public interface ICategoryFunctions
{
    Task<CategoryTreeModel> GetFullCategoryTree();
    Task<CategoryTreeModel> GetCategoryTreeSortedBySubCategoryIdSearch(int subCategoryId);
    Task<CategoryTreeModel> GetCategoryTreeSortedByMainCategoryIdSearch(int mainCategoryId);
    Task<CategoryTreeModel> GetCategoryTreeSortedByIndustrySegmentIdSearch(int industrySegmentId);
    Task<List<IndustrySegment>> GetIndustrySegments();
    Task<List<MainCategory>> GetMainCategories(string industrySegmentName);
    Task<List<SubCategory>> GetSubCategories(string industrySegmentName, string mainCategoryName);
    Task<List<FieldModel>> CategoriesToFields();
}
