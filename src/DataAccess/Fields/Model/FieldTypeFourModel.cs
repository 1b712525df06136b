namespace DataAccess.Fields.Model;

/// <summary>
/// Sum of the transactions of the industry segment whose id is Value.
/// </summary>
public class FieldTypeFourModel : FieldModel
{
    public int Value { get; set; }
}
