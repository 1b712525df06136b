/*
 * Middle tree level; SubCategories is filled only by the tree methods.
 */
namespace DataAccess.Category.Model;

public class MainCategory
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public List<SubCategory> SubCategories { get; set; } = new();
}
