/*
 * Tests the report, report page, clone and clear endpoints over HTTP. Reading reports and handling
 * timespans are checked under both the "/api" and "/api/v2" prefixes, which must answer alike.
 * NewField creates a type one field with value 1 that the tests put into reports.
 * ClearsReportsAndFields deletes every report and field, so it asserts empty lists, not just the
 * absence of its own rows.
 */
using System.Net;
using DataAccess.Fields.Model;
using DataAccess.ReportPage.Model;
using DataAccess.Reports.Model;

namespace WebApi.Tests;

public class ReportsTests
{
    private static async Task<int> NewField() =>
        (await Api.Post<FieldModel>("/api/v2/Fields/CreateFieldTypeOne?name=Field&customRow=c&previousValue=false&value=1")).Id;

    [Fact]
    public async Task ReadsReportsInBothVersions()
    {
        // The report takes the fields in reverse creation order, so the check proves the report
        // keeps the given order and not id order.
        var fieldIds = new[] { await NewField(), await NewField() };
        var report = await Api.NewReport(fieldIds[1], fieldIds[0]);
        foreach (var prefix in new[] { "/api/Reports", "/api/v2/Reports" })
        {
            Assert.Equal(new[] { fieldIds[1], fieldIds[0] }, (await Api.Get<ReportModel>($"{prefix}/GetById?reportId={report}")).Fields.Select(f => f.Id));
            Assert.Contains(await Api.Get<List<ReportModel>>($"{prefix}/Get"), r => r.Id == report && r.Description == "about");
        }
        // Id 0 must give 404 and not an empty model.
        Assert.Equal(HttpStatusCode.NotFound, (await Api.Send(HttpMethod.Get, "/api/v2/Reports/GetById?reportId=0")).StatusCode);
    }

    [Fact]
    public async Task KeepsTheSavedTimespanOrderBeforeTheOthersById()
    {
        var report = await Api.NewReport();
        var other = await Api.NewReport();
        // A null ReportId makes a global timespan shared by all reports; the other three rows
        // belong to this report or to another one.
        const string insert = "INSERT INTO report_timespans (ReportId, Name, Months) VALUES (@ReportId, 'T', 3)";
        var own = await Api.Insert(insert, new { ReportId = (int?)report });
        var global = await Api.Insert(insert, new { ReportId = (int?)null });
        var ownLater = await Api.Insert(insert, new { ReportId = (int?)report });
        var foreign = await Api.Insert(insert, new { ReportId = (int?)other });

        foreach (var prefix in new[] { "/api/Reports", "/api/v2/Reports" })
        {
            // The saved order lists ownLater and global only, leaving own out.
            var response = await Api.Send(HttpMethod.Post, $"{prefix}/SaveNewTimespanOrderByIntList?reportId={report}", new[] { ownLater, global });
            Assert.True(response.IsSuccessStatusCode);
            var order = (await Api.Get<List<ReportTimespan>>($"{prefix}/GetTimespansByReportIdWithGlobals?reportId={report}")).Select(t => t.Id).ToList();
            // Filtering to the three ids ignores globals from other tests; the saved ones must
            // come first in their saved order, ownLater then global, with the unlisted own after
            // them.
            Assert.Equal(new[] { ownLater, global, own }, order.Where(new[] { own, global, ownLater }.Contains));
            // A timespan of another report must never appear, even though it was inserted with the
            // same values.
            Assert.DoesNotContain(foreign, order);
        }
        Assert.Equal(HttpStatusCode.NotFound, (await Api.Send(HttpMethod.Get, "/api/v2/Reports/GetTimespansByReportIdWithGlobals?reportId=0")).StatusCode);
    }

    [Fact]
    public async Task CreatesUpdatesAndDeletesReportPages()
    {
        var (first, second) = (await Api.NewReport(), await Api.NewReport());
        // The page must keep its report ids in the posted order, second before first.
        var id = await Api.Post<int>("/api/v2/ReportPage/Create?name=Page&iconId=3", new[] { second, first });
        Assert.Contains(await Api.Get<List<ReportPageModel>>("/api/v2/ReportPage/Get"),
            page => page.Id == id && page.Name == "Page" && page.IconId == 3 && page.ReportIds.SequenceEqual(new[] { second, first }));

        // The PATCH replaces the whole report list, so afterwards the page holds only first.
        await Api.Send(HttpMethod.Patch, $"/api/v2/ReportPage/Update?id={id}&name=Renamed&iconId=4", new[] { first });
        Assert.Contains(await Api.Get<List<ReportPageModel>>("/api/v2/ReportPage/Get"),
            page => page.Id == id && page.Name == "Renamed" && page.IconId == 4 && page.ReportIds.SequenceEqual(new[] { first }));

        await Api.Send(HttpMethod.Delete, $"/api/v2/ReportPage/Delete?id={id}");
        Assert.DoesNotContain(await Api.Get<List<ReportPageModel>>("/api/v2/ReportPage/Get"), page => page.Id == id);
    }

    [Fact]
    public async Task ClonesReportsWithAndWithoutTheirFields()
    {
        var fieldId = await NewField();
        var report = await Api.NewReport(fieldId);

        // Without a body the clone gets the suffix " (Kopie)" and links the same field id, with no
        // field copied.
        var linked = await Api.Post<ReportModel>($"/api/v2/Clone/CloneReport?reportId={report}");
        Assert.Equal(("Report (Kopie)", fieldId), (linked.Name, linked.Fields.Single().Id));

        // With cloneFields true the clone gets a new field of the same type whose name takes the
        // same suffix.
        var copied = await Api.Post<ReportModel>($"/api/v2/Clone/CloneReport?reportId={report}", new { name = "Copy", cloneFields = true });
        Assert.Equal("Copy", copied.Name);
        var copy = await Api.Get<FieldTypeOneModel>($"/api/v2/Fields/GetById?fieldId={copied.Fields.Single().Id}");
        Assert.NotEqual(fieldId, copy.Id);
        Assert.Equal(("Field (Kopie)", 1), (copy.Name, copy.Type));

        // Cloning a single field with a given name keeps its value of 1.
        var field = await Api.Post<FieldTypeOneModel>($"/api/v2/Clone/CloneField?fieldId={fieldId}", new { name = "Named" });
        Assert.Equal(("Named", 1m), (field.Name, field.Value));
    }

    [Fact]
    public async Task ClearsReportsAndFields()
    {
        await Api.NewReport(await NewField());
        // Deleting all reports must leave the fields in place.
        await Api.Send(HttpMethod.Delete, "/api/v2/ReportFieldClear/DeleteAllReports");
        Assert.Empty(await Api.Get<List<ReportModel>>("/api/v2/Reports/Get"));
        Assert.NotEmpty(await Api.Get<List<FieldModel>>("/api/v2/Fields/Get"));

        await Api.Send(HttpMethod.Delete, "/api/v2/ReportFieldClear/DeleteAllFields");
        Assert.Empty(await Api.Get<List<FieldModel>>("/api/v2/Fields/Get"));

        await Api.NewReport(await NewField());
        // The combined call empties both lists at once.
        await Api.Send(HttpMethod.Delete, "/api/v2/ReportFieldClear/DeleteAllReportAndFields");
        Assert.Empty(await Api.Get<List<ReportModel>>("/api/v2/Reports/Get"));
        Assert.Empty(await Api.Get<List<FieldModel>>("/api/v2/Fields/Get"));
    }
}
