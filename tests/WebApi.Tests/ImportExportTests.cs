/*
 * Tests the ImportExport endpoints end to end: fields and reports go out as a zip and come back
 * in, models posted in the body are exported, empty or non-zip uploads are refused, and stored
 * names are cleaned. Export posts to an action, opens the returned zip and gives back the entry's
 * name, the raw zip bytes and the entry's text. Import sends bytes as a multipart upload. The
 * round-trip tests feed Export's raw bytes straight into Import, so the server reads back exactly
 * the archive it produced.
 */
using System.IO.Compression;
using System.Net;
using DataAccess.Fields.Model;
using DataAccess.Reports.Model;

namespace WebApi.Tests;

public class ImportExportTests
{
    private const string Url = "/api/v2/ImportExport";

    /// <summary>
    /// Single() fails the test unless the archive holds exactly one entry, and that entry's name
    /// must equal the Content-Disposition file name; the null-forgiving operator throws if the
    /// header is absent.
    /// </summary>
    private static async Task<(string FileName, byte[] Zip, string Json)> Export(string action, object body)
    {
        var response = await Api.Send(HttpMethod.Post, $"{Url}/{action}", body);
        var zip = await response.Content.ReadAsByteArrayAsync();
        using var archive = new ZipArchive(new MemoryStream(zip));
        Assert.Equal(response.Content.Headers.ContentDisposition!.FileName, archive.Entries.Single().Name);
        return (archive.Entries[0].Name, zip, await new StreamReader(archive.Entries[0].Open()).ReadToEndAsync());
    }

    private static async Task<HttpResponseMessage> Import(string action, byte[] file)
    {
        // The bytes go under the form field "file" with a fixed file name, whatever the action.
        var form = new MultipartFormDataContent { { new ByteArrayContent(file), "file", "export.hre" } };
        return await Api.Client.PostAsync($"{Url}/{action}", form);
    }

    [Fact]
    public async Task ExportsFieldsByIdsAndImportsThemWithTheirParts()
    {
        // The unique name lets GetFieldsByFilter below find just the two fields made here, so the
        // Single calls hold even when other fields exist.
        var name = Api.Unique("Part");
        var five = await Api.Post<FieldModel>($"/api/v2/Fields/CreateFieldTypeFive?name={name}&customRow=c&previousValue=false", new[] { new { date = "2024-05-01", value = 4 } });
        var formula = await Api.Post<FieldModel>($"/api/v2/Fields/CreateFieldTypeZero?name={name}&customRow=c&previousValue=false&cumulate=true", new[] { new { fieldId = five.Id, @operator = "+" } });

        // Both fields are exported and also removed; the 404 check then proves the import cannot
        // reuse the old type five field and must recreate it.
        var export = await Export("ExportFieldsByIds", new { exportIds = new[] { formula.Id, five.Id }, removeAfterExportIds = new[] { formula.Id, five.Id } });
        Assert.StartsWith("Fields_", export.FileName);
        Assert.Equal(HttpStatusCode.NotFound, (await Api.Send(HttpMethod.Get, $"/api/v2/Fields/GetById?fieldId={five.Id}")).StatusCode);

        Assert.True((await Import("ImportFields", export.Zip)).IsSuccessStatusCode);
        var imported = await Api.Post<List<FieldModel>>($"/api/v2/Fields/GetFieldsByFilter?searchValue={name}", Array.Empty<int>());
        // The imported formula's single formula value points at a field that holds the original
        // name and value 4, so the link between the two imported fields survived the import even
        // though the old field is gone.
        var newFormula = await Api.Get<FieldTypeZeroModel>($"/api/v2/Fields/GetFieldTypeZeroById?fieldId={imported.Single(f => f.Type == 0).Id}");
        Assert.True(newFormula.Cumulate);
        var newFive = await Api.Get<FieldTypeFiveModel>($"/api/v2/Fields/GetFieldTypeFiveById?fieldId={newFormula.FormularValues.Single().FieldId}");
        Assert.Equal((name, 4m), (newFive.Name, newFive.Values.Single().Value));
    }

    [Fact]
    public async Task ImportsReportsLinkingOrCopyingTheirFields()
    {
        var field = await Api.Post<FieldModel>("/api/v2/Fields/CreateFieldTypeOne?name=Fixed&customRow=c&previousValue=false&value=9");
        var reportId = await Api.NewReport(field.Id);
        var export = await Export("ExportReportsByIds", new { exportIds = new[] { reportId } });
        Assert.StartsWith("Reports_", export.FileName);

        // With copyFields false the imported report must use the original field, so imported.Id
        // equals field.Id; with true it gets a new field with the same name "Fixed" and value 9.
        // Last() takes the most recently listed report as the one just imported.
        foreach (var copyFields in new[] { false, true })
        {
            Assert.True((await Import($"ImportReport?copyFields={copyFields}", export.Zip)).IsSuccessStatusCode);
            var report = (await Api.Get<List<ReportModel>>("/api/v2/Reports/Get")).Last();
            var imported = await Api.Post<FieldTypeOneModel>("/api/v2/Fields/GetFieldWithDetails", new { id = report.Fields.Single().Id, type = 1 });
            Assert.Equal((copyFields, "Fixed", 9m), (imported.Id != field.Id, imported.Name, imported.Value));
        }
    }

    [Fact]
    public async Task ExportsPostedModelsAndRefusesBadUploads()
    {
        // These exports take models from the request body, and the JSON must keep the posted
        // values under camel-case property names.
        Assert.Contains("\"name\":\"Posted report\"", (await Export("ExportReports", new[] { new { name = "Posted report", fields = Array.Empty<object>() } })).Json);
        Assert.Contains("\"idKonten\":\"1,2\"", (await Export("ExportFields", new[] { new { name = "Posted field", type = 6, customRow = "c", idKonten = "1,2" } })).Json);

        // An empty upload gets 400, while bytes that are not a zip get 500 with a fixed message
        // prefix.
        Assert.Equal(HttpStatusCode.BadRequest, (await Import("ImportFields", Array.Empty<byte>())).StatusCode);
        var broken = await Import("ImportFields", "no zip"u8.ToArray());
        Assert.Equal(HttpStatusCode.InternalServerError, broken.StatusCode);
        Assert.StartsWith("Fehler beim Verarbeiten der ZIP-Datei", await broken.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task CleansTheNamesOfReportsAndFields()
    {
        // The URL-encoded name has leading, doubled and trailing spaces, which cleaning should
        // reduce to "Head line".
        var field = await Api.Post<FieldModel>("/api/v2/Fields/CreateFieldTypeSeven?name=%20Head%20%20line%20&customRow=c&previousValue=false");
        // The report is inserted by SQL so that a tab and trailing space reach the table
        // unchanged.
        var reportId = await Api.Insert("INSERT INTO reports (Name, Description) VALUES ('Many\t  spaces ', '')");

        // The result is a count of cleaned names, at least 2 for the two rows made here, since
        // other rows may also need cleaning.
        Assert.True(await Api.Post<int>($"{Url}/CleanNamingOfReportAndFields") >= 2);
        Assert.Equal("Head line", (await Api.Get<FieldModel>($"/api/v2/Fields/GetById?fieldId={field.Id}")).Name);
        Assert.Equal("Many spaces", (await Api.Get<ReportModel>($"/api/v2/Reports/GetById?reportId={reportId}")).Name);
        // A second run finds nothing left to change and returns 0.
        Assert.Equal(0, await Api.Post<int>($"{Url}/CleanNamingOfReportAndFields"));
    }
}
