namespace DataAccess.Fields.Model;

/// <summary>
/// Sum of the transactions of the main category whose id is Value.
/// </summary>
public class FieldTypeThreeModel : FieldModel
{
    public int Value { get; set; }
}
