/*
 * Shared helpers for the integration tests. One factory hosts the app on the test database, and
 * one client is reused by every test. Helpers send JSON requests, assert success and read typed
 * results, or write rows straight through the app's SqlDataAccess. The assembly attribute makes
 * tests run one at a time, so they take turns on this host and database.
 */
using System.Net.Http.Json;
using DataAccess;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using WebApi;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebApi.Tests;

/// <summary>
/// The real Program on the test database, with the timed background work switched off.
/// </summary>
internal class TestFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// Points the hosted app at the hfm_test database and sets both background-task switches to
    /// false.
    /// </summary>
    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ConnectionStrings:Default"] = "Server=127.0.0.1;Port=3306;Database=hfm_test;User ID=hfm;Password=hfm",
            ["BackgroundTasks:AutomatedImport"] = "false",
            ["BackgroundTasks:ReportPreCalculator"] = "false"
        }));
}

internal static class Api
{
    public static readonly TestFactory Factory = new();
    public static readonly HttpClient Client = Factory.CreateClient();
    /// <summary>
    /// Resolved from the host's services on each use.
    /// </summary>
    public static SqlDataAccess Db => Factory.Services.GetRequiredService<SqlDataAccess>();

    public static async Task<HttpResponseMessage> Send(HttpMethod method, string url, object? body = null) =>
        await Client.SendAsync(new HttpRequestMessage(method, url) { Content = body == null ? null : JsonContent.Create(body) });

    public static async Task<T> Call<T>(HttpMethod method, string url, object? body = null)
    {
        var response = await Send(method, url, body);
        // The failure message is the response body, so a failing call shows the server's error
        // text.
        Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        // The null-forgiving operator only hides the warning; a JSON null body still returns null.
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    public static Task<T> Get<T>(string url) => Call<T>(HttpMethod.Get, url);

    public static Task<T> Post<T>(string url, object? body = null) => Call<T>(HttpMethod.Post, url, body);

    public static Task<int> Insert(string sql, object? parameters = null) => Db.InsertData(sql, parameters);

    /// <summary>
    /// Inserts a report holding the fields in the given order.
    /// </summary>
    public static async Task<int> NewReport(params int[] fieldIds)
    {
        // The insert returns the new report's id, which links the field rows below.
        var reportId = await Insert("INSERT INTO reports (Name, Description) VALUES ('Report', 'about')");
        // The position is the zero-based index, so the order of fieldIds becomes the report's
        // field order. The values are inserted without column names, in the table's column order.
        for (var position = 0; position < fieldIds.Length; position++)
            await Db.SaveData("INSERT INTO report_fields VALUES (@reportId, @fieldId, @position)", new { reportId, fieldId = fieldIds[position], position });
        return reportId;
    }

    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens. Names from repeated runs on the same
    /// database therefore differ, and lookups by name find only this test's rows.
    /// </summary>
    public static string Unique(string name) => $"{name} {Guid.NewGuid():N}";
}
