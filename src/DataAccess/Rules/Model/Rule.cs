namespace DataAccess.Rules.Model;

/// <summary>
/// A transaction whose purpose contains SearchText belongs to the sub category SubCategoryId.
/// </summary>
public class Rule
{
    public int Id { get; set; }
    public string SearchText { get; set; } = "";
    public int SubCategoryId { get; set; }
}
