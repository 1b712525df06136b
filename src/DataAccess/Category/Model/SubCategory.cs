/*
 * Leaf of the category tree, also used for plain Id and Name rows.
 */
namespace DataAccess.Category.Model;

public class SubCategory
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
}
