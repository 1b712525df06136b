namespace DataAccess.Fields.Model;

/// <summary>
/// Group of fields, showing the sum of its children when DisplaySum is set.
/// </summary>
public class FieldTypeEightModel : FieldModel
{
    public bool DisplaySum { get; set; }
    public List<FieldModel> Childs { get; set; } = new();
}
