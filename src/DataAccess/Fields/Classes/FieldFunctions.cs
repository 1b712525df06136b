/*
 * Every typed create and update method funnels into Save, which writes the shared and
 * type-specific columns, replaces the field's side rows and answers by reloading the field through
 * GetFieldWithDetails. GetFieldWithDetails picks the model class from FieldModel.DetailType and
 * fills only the lists of types zero, five and eight, so what Save writes comes back in the same
 * model class. Deletes go through DeleteField, which can be limited to one type.
 */
using DataAccess.Fields.Model;

namespace DataAccess.Fields.Classes;

/// <summary>
/// Stores the report fields in the table fields; formula parts and group children in
/// field_children, custom values in field_values.
/// </summary>
public class FieldFunctions : IFieldFunctions
{
    private readonly SqlDataAccess _db;

    public FieldFunctions(SqlDataAccess db)
    {
        _db = db;
    }

    /// <summary>
    /// Rows load as the base FieldModel, so no side lists are filled; GetFieldWithDetails gives a
    /// field's typed model.
    /// </summary>
    public Task<List<FieldModel>> GetFields() =>
        _db.LoadData<FieldModel>("SELECT * FROM fields ORDER BY Id");

    /// <summary>
    /// Selects only Id, Name and Type, for lists that need no other column.
    /// </summary>
    public Task<List<Field>> GetSimpleFields() =>
        _db.LoadData<Field>("SELECT Id, Name, Type FROM fields ORDER BY Id");

    /// <summary>
    /// Answers the base model, which GetFieldWithDetails can take to load the typed one.
    /// </summary>
    public async Task<FieldModel> GetFieldById(int fieldId) =>
        (await _db.LoadData<FieldModel>("SELECT * FROM fields WHERE Id = @fieldId", new { fieldId })).FirstOrDefault()
        ?? throw new ArgumentException($"Field {fieldId} does not exist.");

    /// <summary>
    /// Rows follow report_fields, so the list is in report Position order, and a field linked twice
    /// appears twice.
    /// </summary>
    public Task<List<FieldModel>> GetFieldsByReportId(int reportId) =>
        _db.LoadData<FieldModel>(
            "SELECT f.* FROM report_fields r JOIN fields f ON f.Id = r.FieldId WHERE r.ReportId = @reportId ORDER BY r.Position",
            new { reportId });

    /// <summary>
    /// A null searchValue becomes an empty one. The allTypes flag is true when allowedTypes is
    /// empty, and it makes the OR accept every type, so the IN list only filters when types were
    /// given.
    /// </summary>
    public Task<List<FieldModel>> GetFieldsByFilter(string searchValue, IEnumerable<int> allowedTypes)
    {
        var types = allowedTypes.ToList();
        return _db.LoadData<FieldModel>(
            "SELECT * FROM fields WHERE LOCATE(@searchValue, Name) > 0 AND (@allTypes OR Type IN @types) ORDER BY Id",
            new { searchValue = searchValue ?? "", allTypes = types.Count == 0, types });
    }

    /// <summary>
    /// Loads the detailed model of the field with the Id and Type of the given one.
    /// </summary>
    public async Task<FieldModel> GetFieldWithDetails(FieldModel field)
    {
        var id = field.Id;
        // The row is read into the class that DetailType gives for the type, so type-specific
        // columns land on matching properties, and types seven, nine or unmapped numbers read as
        // plain FieldModel. Because Type is in the WHERE, a field stored under another type counts
        // as missing and throws.
        var model = (FieldModel?)(await _db.LoadData(FieldModel.DetailType(field.Type),
                        "SELECT * FROM fields WHERE Id = @id AND Type = @Type", new { id, field.Type })).FirstOrDefault()
                    ?? throw new ArgumentException($"Field {id} of type {field.Type} does not exist.");
        switch (model)
        {
            case FieldTypeZeroModel zero:
                // ChildFieldId is aliased to FieldId, so each TypeZeroChild names the referenced
                // field rather than this formula; Position restores the order Save wrote.
                zero.FormularValues = await _db.LoadData<TypeZeroChild>(
                    "SELECT ChildFieldId AS FieldId, Operator FROM field_children WHERE FieldId = @id ORDER BY Position", new { id });
                break;
            case FieldTypeFiveModel five:
                // Sorted by Date, with ties broken by row Id.
                five.Values = await _db.LoadData<FieldTypeFiveValue>(
                    "SELECT Date, Value FROM field_values WHERE FieldId = @id ORDER BY Date, Id", new { id });
                break;
            case FieldTypeEightModel eight:
                // Members come back as base FieldModels in stored Position order, with their own
                // children unloaded; a child row whose field is gone drops out of the inner join.
                eight.Childs = await _db.LoadData<FieldModel>(
                    "SELECT f.* FROM field_children c JOIN fields f ON f.Id = c.ChildFieldId WHERE c.FieldId = @id ORDER BY c.Position",
                    new { id });
                break;
        }

        return model;
    }

    /// <summary>
    /// Creates a field from its detailed model, as import and cloning do.
    /// </summary>
    public Task<FieldModel> CreateField(FieldModel field) =>
        Save(null, field.Type, field.Name, field.Description, field.CustomRow, field.PreviousValue, field);

    /// <summary>
    /// Answers true when a row was removed. The typed deletes pass their type, so
    /// DeleteFieldTypeTwo(5) on a type-three field removes nothing and answers false.
    /// </summary>
    public async Task<bool> DeleteField(int id, int? type = null) =>
        await _db.SaveData("DELETE FROM fields WHERE Id = @id AND (@type IS NULL OR Type = @type)", new { id, type }) > 0;

    public Task DeleteAllFields() => _db.SaveData("DELETE FROM fields");

    /// <summary>
    /// DetailType(0) yields FieldTypeZeroModel, so the cast holds, and a missing id or a field of
    /// another type throws first.
    /// </summary>
    public async Task<FieldTypeZeroModel> GetFieldTypeZeroById(int fieldId) =>
        (FieldTypeZeroModel)await GetFieldWithDetails(new FieldModel { Id = fieldId, Type = 0 });

    /// <summary>
    /// Create and update differ only in the id given to Save: null inserts, while a value updates
    /// that field and replaces its formula parts.
    /// </summary>
    public Task<FieldTypeZeroModel> CreateFieldTypeZero(string name, string description, string customRow, bool previousValue, bool cumulate, List<TypeZeroChild> formularValues) =>
        Save(null, 0, name, description, customRow, previousValue, new FieldTypeZeroModel { Cumulate = cumulate, FormularValues = formularValues });

    public Task<FieldTypeZeroModel> UpdateFieldTypeZero(int id, string name, string description, string customRow, bool previousValue, bool cumulate, List<TypeZeroChild> formularValues) =>
        Save(id, 0, name, description, customRow, previousValue, new FieldTypeZeroModel { Cumulate = cumulate, FormularValues = formularValues });

    public Task<bool> DeleteFieldTypeZero(int id) => DeleteField(id, 0);

    /// <summary>
    /// Type one stores a decimal in Value; types two to four store an int there, which Save widens
    /// to decimal.
    /// </summary>
    public Task<FieldTypeOneModel> CreateFieldTypeOne(string name, string description, string customRow, bool previousValue, decimal value) =>
        Save(null, 1, name, description, customRow, previousValue, new FieldTypeOneModel { Value = value });

    public Task<FieldTypeOneModel> UpdateFieldTypeOne(int id, string name, string description, string customRow, bool previousValue, decimal value) =>
        Save(id, 1, name, description, customRow, previousValue, new FieldTypeOneModel { Value = value });

    public Task<bool> DeleteFieldTypeOne(int id) => DeleteField(id, 1);

    public Task<FieldTypeTwoModel> CreateFieldTypeTwo(string name, string description, string customRow, bool previousValue, int value) =>
        Save(null, 2, name, description, customRow, previousValue, new FieldTypeTwoModel { Value = value });

    public Task<FieldTypeTwoModel> UpdateFieldTypeTwo(int id, string name, string description, string customRow, bool previousValue, int value) =>
        Save(id, 2, name, description, customRow, previousValue, new FieldTypeTwoModel { Value = value });

    public Task<bool> DeleteFieldTypeTwo(int id) => DeleteField(id, 2);

    public Task<FieldTypeThreeModel> CreateFieldTypeThree(string name, string description, string customRow, bool previousValue, int value) =>
        Save(null, 3, name, description, customRow, previousValue, new FieldTypeThreeModel { Value = value });

    public Task<FieldTypeThreeModel> UpdateFieldTypeThree(int id, string name, string description, string customRow, bool previousValue, int value) =>
        Save(id, 3, name, description, customRow, previousValue, new FieldTypeThreeModel { Value = value });

    public Task<bool> DeleteFieldTypeThree(int id) => DeleteField(id, 3);

    public Task<FieldTypeFourModel> CreateFieldTypeFour(string name, string description, string customRow, bool previousValue, int value) =>
        Save(null, 4, name, description, customRow, previousValue, new FieldTypeFourModel { Value = value });

    public Task<FieldTypeFourModel> UpdateFieldTypeFour(int id, string name, string description, string customRow, bool previousValue, int value) =>
        Save(id, 4, name, description, customRow, previousValue, new FieldTypeFourModel { Value = value });

    public Task<bool> DeleteFieldTypeFour(int id) => DeleteField(id, 4);

    /// <summary>
    /// With withValueProperty false the answer has an empty Values list, while the stored values
    /// stay in field_values.
    /// </summary>
    public async Task<FieldTypeFiveModel> GetFieldTypeFiveById(int fieldId, bool withValueProperty) =>
        WithValues((FieldTypeFiveModel)await GetFieldWithDetails(new FieldModel { Id = fieldId, Type = 5 }), withValueProperty);

    /// <summary>
    /// The values are written before WithValues runs, so the flag shapes only the answer.
    /// </summary>
    public async Task<FieldTypeFiveModel> CreateFieldTypeFive(string name, string description, string customRow, bool previousValue, List<FieldTypeFiveValue> values, bool withValueProperty) =>
        WithValues(await Save(null, 5, name, description, customRow, previousValue, new FieldTypeFiveModel { Values = values }), withValueProperty);

    /// <summary>
    /// The update deletes the old values and writes the given list, so an empty list clears them.
    /// </summary>
    public async Task<FieldTypeFiveModel> UpdateFieldTypeFive(int id, string name, string description, string customRow, bool previousValue, List<FieldTypeFiveValue> values, bool withValueProperty) =>
        WithValues(await Save(id, 5, name, description, customRow, previousValue, new FieldTypeFiveModel { Values = values }), withValueProperty);

    public Task<bool> DeleteFieldTypeFive(int id) => DeleteField(id, 5);

    public Task<FieldTypeSixModel> CreateFieldTypeSix(string name, string description, string customRow, bool previousValue, string idKonten) =>
        Save(null, 6, name, description, customRow, previousValue, new FieldTypeSixModel { IdKonten = idKonten });

    public Task<FieldTypeSixModel> UpdateFieldTypeSix(int id, string name, string description, string customRow, bool previousValue, string idKonten) =>
        Save(id, 6, name, description, customRow, previousValue, new FieldTypeSixModel { IdKonten = idKonten });

    public Task<bool> DeleteFieldTypeSix(int id) => DeleteField(id, 6);

    /// <summary>
    /// Types seven and nine carry only shared columns: Save writes Value and IdKonten as null and
    /// both flags as false, and they read back as plain FieldModel.
    /// </summary>
    public Task<FieldModel> CreateFieldTypeSeven(string name, string description, string customRow, bool previousValue) =>
        Save(null, 7, name, description, customRow, previousValue, new FieldModel());

    public Task<FieldModel> UpdateFieldTypeSeven(int id, string name, string description, string customRow, bool previousValue) =>
        Save(id, 7, name, description, customRow, previousValue, new FieldModel());

    public Task<bool> DeleteFieldTypeSeven(int id) => DeleteField(id, 7);

    /// <summary>
    /// Members are linked by Id, in list order; nothing else on them is saved.
    /// </summary>
    public Task<FieldTypeEightModel> CreateFieldTypeEight(string name, string description, string customRow, bool previousValue, List<FieldModel> childs, bool displaySum) =>
        Save(null, 8, name, description, customRow, previousValue, new FieldTypeEightModel { Childs = childs, DisplaySum = displaySum });

    public Task<FieldTypeEightModel> UpdateFieldTypeEight(int id, string name, string description, string customRow, bool previousValue, List<FieldModel> childs, bool displaySum) =>
        Save(id, 8, name, description, customRow, previousValue, new FieldTypeEightModel { Childs = childs, DisplaySum = displaySum });

    public Task<bool> DeleteFieldTypeEight(int id) => DeleteField(id, 8);

    public Task<FieldModel> CreateFieldTypeNine(string name, string description, string customRow, bool previousValue) =>
        Save(null, 9, name, description, customRow, previousValue, new FieldModel());

    public Task<FieldModel> UpdateFieldTypeNine(int id, string name, string description, string customRow, bool previousValue) =>
        Save(id, 9, name, description, customRow, previousValue, new FieldModel());

    public Task<bool> DeleteFieldTypeNine(int id) => DeleteField(id, 9);

    private static FieldTypeFiveModel WithValues(FieldTypeFiveModel field, bool withValueProperty)
    {
        if (!withValueProperty)
            field.Values = new List<FieldTypeFiveValue>();
        return field;
    }

    /// <summary>
    /// Inserts the field (id null) or updates the field of that id and type, with the details
    /// that its model carries, and answers the stored field.
    /// </summary>
    private async Task<T> Save<T>(int? id, int type, string name, string description, string customRow, bool previousValue, T field)
        where T : FieldModel
    {
        (field.Type, field.Name, field.Description, field.CustomRow, field.PreviousValue) =
            (type, name, description, customRow, previousValue);
        // Flattens the model into one parameter row: flags absent from its type default to false,
        // Value comes only from types one to four, and IdKonten only from type six. Example:
        // CreateFieldTypeTwo with value 7 gives Value 7, both flags false and IdKonten null.
        var row = new
        {
            Id = id, field.Name, field.Description, field.Type, field.CustomRow, field.PreviousValue,
            Cumulate = (field as FieldTypeZeroModel)?.Cumulate ?? false,
            DisplaySum = (field as FieldTypeEightModel)?.DisplaySum ?? false,
            Value = field switch
            {
                FieldTypeOneModel one => one.Value,
                FieldTypeTwoModel two => two.Value,
                FieldTypeThreeModel three => three.Value,
                FieldTypeFourModel four => four.Value,
                _ => (decimal?)null
            },
            IdKonten = (field as FieldTypeSixModel)?.IdKonten
        };

        // With no id the row is inserted, and the int InsertData answers becomes the Id used by
        // the child rows and the reload below.
        var fieldId = id ?? await _db.InsertData(
            "INSERT INTO fields (Name, Description, Type, CustomRow, PreviousValue, Cumulate, DisplaySum, Value, IdKonten) " +
            "VALUES (@Name, @Description, @Type, @CustomRow, @PreviousValue, @Cumulate, @DisplaySum, @Value, @IdKonten)", row);
        // Type is matched in the WHERE and kept out of SET, so a field can't change type; a wrong
        // id or type throws before any side rows are touched.
        if (id != null)
        {
            var found = await _db.SaveData(
                "UPDATE fields SET Name = @Name, Description = @Description, CustomRow = @CustomRow, PreviousValue = @PreviousValue, " +
                "Cumulate = @Cumulate, DisplaySum = @DisplaySum, Value = @Value, IdKonten = @IdKonten WHERE Id = @Id AND Type = @Type", row);
            if (found == 0)
                throw new ArgumentException($"Field {id} of type {type} does not exist.");
            // Side rows are dropped for every type and rewritten from the model, so an update's
            // lists fully replace the stored ones, including values that InsertCustomValue added.
            await _db.SaveData("DELETE FROM field_children WHERE FieldId = @Id", row);
            await _db.SaveData("DELETE FROM field_values WHERE FieldId = @Id", row);
        }

        // Type-eight members become TypeZeroChild rows that hold only the member Id, with Operator
        // at its default; other types write no children.
        var children = field switch
        {
            FieldTypeZeroModel zero => zero.FormularValues,
            FieldTypeEightModel eight => eight.Childs.Select(child => new TypeZeroChild { FieldId = child.Id }),
            _ => Enumerable.Empty<TypeZeroChild>()
        };
        // Position is the index in the list, so formula parts [A, B, C] get 0, 1 and 2, and
        // GetFieldWithDetails reads them back in that order.
        await _db.SaveData(
            "INSERT INTO field_children (FieldId, ChildFieldId, Operator, Position) VALUES (@FieldId, @ChildFieldId, @Operator, @Position)",
            children.Select((child, position) => new { FieldId = fieldId, ChildFieldId = child.FieldId, child.Operator, Position = position }));
        if (field is FieldTypeFiveModel five)
        {
            await _db.SaveData("INSERT INTO field_values (FieldId, Date, Value) VALUES (@FieldId, @Date, @Value)",
                five.Values.Select(value => new { FieldId = fieldId, value.Date, value.Value }));
        }

        // The answer is reread rather than the passed model, so it carries the stored Id and the
        // lists as GetFieldWithDetails orders them.
        return (T)await GetFieldWithDetails(new FieldModel { Id = fieldId, Type = type });
    }
}
