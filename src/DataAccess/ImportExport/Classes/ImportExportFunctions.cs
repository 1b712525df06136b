/*
 * Moves reports and fields in and out of the application as JSON arrays. Exports load each item
 * with its type details, serialize the list and name it by kind and time, and can delete the
 * exported rows afterwards. Imports read a zip's first entry and create new rows. Each field is
 * read into its concrete detail class by its "type" number. Fields are created so that formula
 * parts and group children from the same file point at their copies. The class also normalizes the
 * stored names of reports and fields.
 */
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;
using DataAccess.Fields;
using DataAccess.Fields.Model;
using DataAccess.ImportExport.Model;
using DataAccess.NamingConvention;
using DataAccess.Reports;
using DataAccess.Reports.Model;

namespace DataAccess.ImportExport.Classes;

/// <summary>
/// Exports reports and fields as JSON with their type details and imports such files.
/// </summary>
public class ImportExportFunctions : IImportExportFunctions
{
    /// <summary>
    /// Web defaults use camelCase names and read names case-insensitively, so a report's field list
    /// appears in the JSON as "fields", the key the import reads.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private readonly SqlDataAccess _db;
    private readonly IReportFunctions _reportFunctions;
    private readonly IFieldFunctions _fieldFunctions;
    private readonly INamingConventionService _namingConventionService;

    public ImportExportFunctions(SqlDataAccess db, IReportFunctions reportFunctions, IFieldFunctions fieldFunctions,
        INamingConventionService namingConventionService)
    {
        _db = db;
        _reportFunctions = reportFunctions;
        _fieldFunctions = fieldFunctions;
        _namingConventionService = namingConventionService;
    }

    /// <summary>
    /// Reads the first entry of the zip. Fields are created anew; reports create their fields anew
    /// when copyFields is set, else they link the existing fields of the same ids.
    /// </summary>
    public async Task ImportHreFile(Stream stream, ExportType exportType, bool copyFields)
    {
        // Only the first zip entry is read; an archive without entries throws at the next line.
        using var zip = new ZipArchive(stream, ZipArchiveMode.Read);
        using var reader = new StreamReader(zip.Entries[0].Open());
        // The top level must be a JSON array; each element is one field or one report.
        var items = JsonNode.Parse(await reader.ReadToEndAsync())!.AsArray();

        if (exportType == ExportType.Field)
        {
            // A field file creates every field once per id; the id mapping is not needed here.
            await CreateFields(items.Select(ReadField));
            return;
        }

        // Each report is read twice. It is read once as ReportModel for its name and description.
        // Each element of its "fields" array is then read through ReadField, so every field keeps
        // its detail class rather than only the base FieldModel.
        var reports = items.Select(item => (Report: item.Deserialize<ReportModel>(Json)!,
            Fields: item!["fields"]!.AsArray().Select(ReadField).ToList())).ToList();
        // With copyFields, the fields of all reports are created together, so a field shared by
        // two reports yields one copy. Without it, newIds stays null and the ids in the file are
        // used as they are.
        var newIds = copyFields ? await CreateFields(reports.SelectMany(report => report.Fields)) : null;
        foreach (var (report, fields) in reports)
        {
            // Each report gets a new id and links its fields in file order; for example, file ids
            // [4, 9] mapped to {4: 20, 9: 21} link [20, 21].
            await _reportFunctions.CreateReport(report.Name, report.Description,
                fields.Select(field => newIds?[field.Id] ?? field.Id));
        }
    }

    /// <summary>
    /// Loads each report with its fields' details and builds the JSON. Only then does it delete the
    /// reports in removeAfterExportIds, so the returned data still holds them. An unknown report id
    /// throws from GetReportById before anything is deleted.
    /// </summary>
    public async Task<DownloadExportDataModel> GetExportReportData(List<int> reportIds, List<int>? removeAfterExportIds)
    {
        var reports = new List<ReportModel>();
        foreach (var reportId in reportIds)
        {
            var report = await _reportFunctions.GetReportById(reportId);
            var fields = new List<FieldModel>();
            foreach (var field in report.Fields)
                fields.Add(await _fieldFunctions.GetFieldWithDetails(field));
            // The report's fields are replaced by their detailed forms, in the same order.
            report.Fields = fields;
            reports.Add(report);
        }

        var data = await GetExportReportData(reports);
        foreach (var reportId in removeAfterExportIds ?? new List<int>())
            await _reportFunctions.DeleteReport(reportId);
        return data;
    }

    /// <summary>
    /// Serializes the given reports as they are, without loading or deleting anything.
    /// </summary>
    public Task<DownloadExportDataModel> GetExportReportData(List<ReportModel> reports) =>
        Task.FromResult(ExportData("Reports", reports));

    /// <summary>
    /// Follows the same flow for fields: details loaded, JSON built, then the listed fields
    /// deleted.
    /// </summary>
    public async Task<DownloadExportDataModel> GetExportFieldData(List<int> fieldIds, List<int>? removeAfterExportIds)
    {
        var fields = new List<FieldModel>();
        foreach (var fieldId in fieldIds)
            fields.Add(await _fieldFunctions.GetFieldWithDetails(await _fieldFunctions.GetFieldById(fieldId)));

        var data = await GetExportFieldData(fields);
        foreach (var fieldId in removeAfterExportIds ?? new List<int>())
            await _fieldFunctions.DeleteField(fieldId);
        return data;
    }

    public Task<DownloadExportDataModel> GetExportFieldData(List<FieldModel> fields) =>
        Task.FromResult(ExportData("Fields", fields));

    /// <summary>
    /// Cleans the names of all reports and fields and answers how many changed.
    /// </summary>
    public async Task<int> CleanNamingOfReportAndFields()
    {
        // Both tables use the same query shape. The table name comes from the fixed array and the
        // values go in as parameters.
        var changed = 0;
        foreach (var table in new[] { "reports", "fields" })
        {
            foreach (var row in await _db.LoadData<Field>($"SELECT Id, Name FROM {table}"))
            {
                var name = _namingConventionService.CleanName(row.Name);
                // Rows whose name is already clean are neither written nor counted; for example, "
                // Net   income " becomes "Net income" and counts 1.
                if (name == row.Name)
                    continue;
                await _db.SaveData($"UPDATE {table} SET Name = @name WHERE Id = @Id", new { name, row.Id });
                changed++;
            }
        }
        return changed;
    }

    /// <summary>
    /// FileName is the kind, an underscore, the local time as yyyyMMdd_HHmmss and the extension
    /// .hre.
    /// </summary>
    private static DownloadExportDataModel ExportData<T>(string kind, List<T> items) => new()
    {
        JsonData = JsonSerializer.Serialize(items, Json),
        FileName = $"{kind}_{DateTime.Now:yyyyMMdd_HHmmss}.hre"
    };

    /// <summary>
    /// FieldModel.DetailType picks the class for the item's "type" number, and the item is
    /// deserialized as that class, so its details survive.
    /// </summary>
    private static FieldModel ReadField(JsonNode? item) =>
        (FieldModel)item.Deserialize(FieldModel.DetailType(item!["type"]!.GetValue<int>()), Json)!;

    /// <summary>
    /// Creates the fields and answers their new ids by their ids in the file. A formula part or
    /// group child that is a field of the file is created first and pointed at its new id.
    /// </summary>
    private async Task<Dictionary<int, int>> CreateFields(IEnumerable<FieldModel> fields)
    {
        // Fields are keyed by their id in the file; of duplicate ids only the first field is kept.
        var byId = fields.DistinctBy(field => field.Id).ToDictionary(field => field.Id);
        var newIds = new Dictionary<int, int>();

        // Creates a field only after every file field it refers to. Results are memoized in
        // newIds, so each field is created once however often it is referenced.
        async Task<int> Create(int oldId)
        {
            if (newIds.TryGetValue(oldId, out var newId))
                return newId;
            var field = byId[oldId];
            if (field is FieldTypeZeroModel zero)
            {
                // Parts that name a field outside the file keep their id and so refer to an
                // existing field. Parts inside the file are created first and rewritten in place
                // to the new id before their formula is saved.
                foreach (var part in zero.FormularValues.Where(part => byId.ContainsKey(part.FieldId)))
                    part.FieldId = await Create(part.FieldId);
            }
            if (field is FieldTypeEightModel eight)
            {
                // Group children are handled the same way, their Id rewritten to the copy's id.
                foreach (var child in eight.Childs.Where(child => byId.ContainsKey(child.Id)))
                    child.Id = await Create(child.Id);
            }
            // The new id is recorded right after creation, and every later reference to this field
            // receives it.
            return newIds[oldId] = (await _fieldFunctions.CreateField(field)).Id;
        }

        // Every field is created, including those no other field refers to; fields already created
        // return at once.
        foreach (var fieldId in byId.Keys)
            await Create(fieldId);
        return newIds;
    }
}
