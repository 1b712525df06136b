/*
 * Top level of the category tree, holding its main categories.
 */
namespace DataAccess.Category.Model;

public class IndustrySegment
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public List<MainCategory> MainCategories { get; set; } = new();
}
