using System.Text.Json;
using System.Text.Json.Serialization;

namespace DataAccess.Fields.Model;

/// <summary>
/// A report field. The derived types carry the details of one field type; a list of FieldModels
/// writes each entry with the members of its runtime type. A field read as a plain FieldModel
/// keeps the other members it was sent with in Details and writes them back.
/// </summary>
[JsonDerivedType(typeof(FieldTypeZeroModel))]
[JsonDerivedType(typeof(FieldTypeOneModel))]
[JsonDerivedType(typeof(FieldTypeTwoModel))]
[JsonDerivedType(typeof(FieldTypeThreeModel))]
[JsonDerivedType(typeof(FieldTypeFourModel))]
[JsonDerivedType(typeof(FieldTypeFiveModel))]
[JsonDerivedType(typeof(FieldTypeSixModel))]
[JsonDerivedType(typeof(FieldTypeEightModel))]
public class FieldModel
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public int Type { get; set; }
    public string CustomRow { get; set; } = "";
    public bool PreviousValue { get; set; }

    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Details { get; set; }

    /// <summary>
    /// The model class that holds the details of a field type.
    /// </summary>
    public static Type DetailType(int type) => type switch
    {
        0 => typeof(FieldTypeZeroModel),
        1 => typeof(FieldTypeOneModel),
        2 => typeof(FieldTypeTwoModel),
        3 => typeof(FieldTypeThreeModel),
        4 => typeof(FieldTypeFourModel),
        5 => typeof(FieldTypeFiveModel),
        6 => typeof(FieldTypeSixModel),
        8 => typeof(FieldTypeEightModel),
        _ => typeof(FieldModel)
    };
}
