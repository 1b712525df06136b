namespace DataAccess.Fields.Model;

/// <summary>
/// Custom values: the sum of the values dated in a period.
/// </summary>
public class FieldTypeFiveModel : FieldModel
{
    public List<FieldTypeFiveValue> Values { get; set; } = new();
}
