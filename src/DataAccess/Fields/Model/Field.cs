/*
 * Short field row with only Id, Name and Type, as GetSimpleFields reads it.
 */
namespace DataAccess.Fields.Model;

public class Field
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public int Type { get; set; }
}
