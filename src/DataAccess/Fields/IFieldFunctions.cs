/*
 * Contract for field storage, used by CategoryFunctions and CloneFunctions. It offers generic
 * reads, a create that takes any detailed model and delete helpers, then one create, update and
 * delete group per field type number from zero to nine. Types seven and nine use plain FieldModel,
 * and only types zero and five have typed getters, so other types are read through
 * GetFieldWithDetails.
 */
using DataAccess.Fields.Model;

namespace DataAccess.Fields;

public interface IFieldFunctions
{
    Task<List<FieldModel>> GetFields();
    Task<List<Field>> GetSimpleFields();
    Task<FieldModel> GetFieldById(int fieldId);
    Task<List<FieldModel>> GetFieldsByReportId(int reportId);
    /// <summary>
    /// Example: search "Rent" with allowedTypes [1, 5] finds only type one and five fields whose
    /// Name contains "Rent"; an empty allowedTypes list allows any type.
    /// </summary>
    Task<List<FieldModel>> GetFieldsByFilter(string searchValue, IEnumerable<int> allowedTypes);
    /// <summary>
    /// Only Id and Type of the argument are read, so a base row from GetFieldById or a new
    /// FieldModel with those two set is enough; the answer's runtime type follows Type.
    /// </summary>
    Task<FieldModel> GetFieldWithDetails(FieldModel field);
    /// <summary>
    /// Uses the model's own Type and details but not its Id, so passing a GetFieldWithDetails
    /// result copies the field with its side lists under a new Id.
    /// </summary>
    Task<FieldModel> CreateField(FieldModel field);
    /// <summary>
    /// Without a type any field of that id is removed; the typed deletes below pass their own type.
    /// </summary>
    Task<bool> DeleteField(int id, int? type = null);
    Task DeleteAllFields();

    Task<FieldTypeZeroModel> GetFieldTypeZeroById(int fieldId);
    Task<FieldTypeZeroModel> CreateFieldTypeZero(string name, string description, string customRow, bool previousValue, bool cumulate, List<TypeZeroChild> formularValues);
    /// <summary>
    /// The given formula parts replace every stored one, in list order.
    /// </summary>
    Task<FieldTypeZeroModel> UpdateFieldTypeZero(int id, string name, string description, string customRow, bool previousValue, bool cumulate, List<TypeZeroChild> formularValues);
    Task<bool> DeleteFieldTypeZero(int id);

    Task<FieldTypeOneModel> CreateFieldTypeOne(string name, string description, string customRow, bool previousValue, decimal value);
    Task<FieldTypeOneModel> UpdateFieldTypeOne(int id, string name, string description, string customRow, bool previousValue, decimal value);
    Task<bool> DeleteFieldTypeOne(int id);

    Task<FieldTypeTwoModel> CreateFieldTypeTwo(string name, string description, string customRow, bool previousValue, int value);
    Task<FieldTypeTwoModel> UpdateFieldTypeTwo(int id, string name, string description, string customRow, bool previousValue, int value);
    Task<bool> DeleteFieldTypeTwo(int id);

    Task<FieldTypeThreeModel> CreateFieldTypeThree(string name, string description, string customRow, bool previousValue, int value);
    Task<FieldTypeThreeModel> UpdateFieldTypeThree(int id, string name, string description, string customRow, bool previousValue, int value);
    Task<bool> DeleteFieldTypeThree(int id);

    Task<FieldTypeFourModel> CreateFieldTypeFour(string name, string description, string customRow, bool previousValue, int value);
    Task<FieldTypeFourModel> UpdateFieldTypeFour(int id, string name, string description, string customRow, bool previousValue, int value);
    Task<bool> DeleteFieldTypeFour(int id);

    /// <summary>
    /// The flag only empties Values in the answer, and create and update use it the same way.
    /// </summary>
    Task<FieldTypeFiveModel> GetFieldTypeFiveById(int fieldId, bool withValueProperty);
    Task<FieldTypeFiveModel> CreateFieldTypeFive(string name, string description, string customRow, bool previousValue, List<FieldTypeFiveValue> values, bool withValueProperty);
    Task<FieldTypeFiveModel> UpdateFieldTypeFive(int id, string name, string description, string customRow, bool previousValue, List<FieldTypeFiveValue> values, bool withValueProperty);
    Task<bool> DeleteFieldTypeFive(int id);

    Task<FieldTypeSixModel> CreateFieldTypeSix(string name, string description, string customRow, bool previousValue, string idKonten);
    Task<FieldTypeSixModel> UpdateFieldTypeSix(int id, string name, string description, string customRow, bool previousValue, string idKonten);
    Task<bool> DeleteFieldTypeSix(int id);

    Task<FieldModel> CreateFieldTypeSeven(string name, string description, string customRow, bool previousValue);
    Task<FieldModel> UpdateFieldTypeSeven(int id, string name, string description, string customRow, bool previousValue);
    Task<bool> DeleteFieldTypeSeven(int id);

    /// <summary>
    /// Members are existing fields linked by Id; their other properties are not saved.
    /// </summary>
    Task<FieldTypeEightModel> CreateFieldTypeEight(string name, string description, string customRow, bool previousValue, List<FieldModel> childs, bool displaySum);
    Task<FieldTypeEightModel> UpdateFieldTypeEight(int id, string name, string description, string customRow, bool previousValue, List<FieldModel> childs, bool displaySum);
    Task<bool> DeleteFieldTypeEight(int id);

    Task<FieldModel> CreateFieldTypeNine(string name, string description, string customRow, bool previousValue);
    Task<FieldModel> UpdateFieldTypeNine(int id, string name, string description, string customRow, bool previousValue);
    Task<bool> DeleteFieldTypeNine(int id);
}
