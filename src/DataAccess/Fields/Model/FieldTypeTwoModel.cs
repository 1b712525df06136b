namespace DataAccess.Fields.Model;

/// <summary>
/// Sum of the transactions of the sub category whose id is Value.
/// </summary>
public class FieldTypeTwoModel : FieldModel
{
    public int Value { get; set; }
}
