namespace DataAccess.Fields.Model;

/// <summary>
/// Formula: the parts in order, each applied to the result so far with its operator.
/// </summary>
public class FieldTypeZeroModel : FieldModel
{
    public bool Cumulate { get; set; }
    public List<TypeZeroChild> FormularValues { get; set; } = new();
}
