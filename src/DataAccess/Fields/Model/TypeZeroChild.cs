/*
 * One formula part: a field id and the operator that applies it.
 */
namespace DataAccess.Fields.Model;

public class TypeZeroChild
{
    public int FieldId { get; set; }
    public string? Operator { get; set; }
}
