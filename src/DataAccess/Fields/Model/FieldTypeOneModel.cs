namespace DataAccess.Fields.Model;

/// <summary>
/// Fixed value.
/// </summary>
public class FieldTypeOneModel : FieldModel
{
    public decimal Value { get; set; }
}
