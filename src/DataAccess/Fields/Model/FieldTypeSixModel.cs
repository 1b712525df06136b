namespace DataAccess.Fields.Model;

/// <summary>
/// Sum of the transactions of the bank accounts whose ids IdKonten lists, comma separated.
/// </summary>
public class FieldTypeSixModel : FieldModel
{
    public string IdKonten { get; set; } = "";
}
