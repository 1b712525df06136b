namespace DataAccess.Category.Model;

/// <summary>
/// Industry segments hold main categories, which hold sub categories.
/// </summary>
public class CategoryTreeModel
{
    public List<IndustrySegment> IndustrySegments { get; set; } = new();
}
