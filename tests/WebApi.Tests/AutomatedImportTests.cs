/*
 * Runs the Nextcloud import end to end. WebDAV creates the folders and drops CSV files for a fresh
 * IBAN. Both import routes are then started while the AutomatedImport switch is flipped in the
 * live configuration. Finally the test checks the transactions, the type-five field values and
 * where the files ended up.
 */
using System.Net;
using System.Net.Http.Headers;
using DataAccess.Fields.Model;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace WebApi.Tests;

public class AutomatedImportTests
{
    [Fact]
    public async Task ImportsDroppedFilesOnlyWhenEnabled()
    {
        var config = Api.Factory.Services.GetRequiredService<IConfiguration>();
        using var nextcloud = new HttpClient { BaseAddress = new Uri(config["NextCloud:Url"]!) };
        // The WebDAV credentials are fixed here, not read from configuration.
        nextcloud.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String("hfm:hfm"u8.ToArray()));
        var iban = $"DE{Guid.NewGuid():N}";
        var account = await Api.Insert("INSERT INTO bank_accounts (Name, Iban) VALUES ('Import', @iban)", new { iban });
        var field = await Api.Post<FieldModel>("/api/v2/Fields/CreateFieldTypeFive?name=Imported&customRow=c&previousValue=false", Array.Empty<object>());
        foreach (var folder in new[] { "Import/", "Import/Transactions/", $"Import/Transactions/{iban}/", "Import/CustomValues/" })
            await nextcloud.SendAsync(new HttpRequestMessage(new HttpMethod("MKCOL"), folder));
        // The purpose "Rent; March" contains the ";" separator, yet the final check expects it
        // kept whole.
        await nextcloud.PutAsync($"Import/Transactions/{iban}/t{iban}.csv", new StringContent("Datum;Betrag;Zweck\n5.3.2024;-12,50;Rent; March\n"));
        // The second row's amount "1,5x" cannot be read as a number. This file is what makes the
        // switched-on import fail.
        await nextcloud.PutAsync($"Import/Transactions/{iban}/u.csv", new StringContent("h\n1.5.2024;1,00;Good\n2.5.2024;1,5x;Bad\n"));
        await nextcloud.PutAsync($"Import/CustomValues/{iban}.csv", new StringContent($"Feld;Datum;Wert\n{field.Id};1.3.2024;7,25\n"));
        const string transactions = "SELECT CONCAT(BookingDate, ' ', Amount, ' ', Purpose) FROM transactions WHERE BankAccountId = @account";

        config["BackgroundTasks:AutomatedImport"] = "false";
        // With the switch off, the old route still answers success. After a second's wait, though,
        // the account still has no transactions.
        Assert.True((await Api.Send(HttpMethod.Post, "/api/Import/StartImportProcess")).IsSuccessStatusCode);
        await Task.Delay(1000);
        Assert.Empty(await Api.Db.LoadData<string>(transactions, new { account }));

        config["BackgroundTasks:AutomatedImport"] = "true";
        // With the switch on, the v2 route is expected to answer with text naming the bad value
        // "1,5x".
        var failed = await Api.Send(HttpMethod.Post, "/api/v2/Import/StartImportProcess");
        Assert.Contains("1,5x", await failed.Content.ReadAsStringAsync());
        config["BackgroundTasks:AutomatedImport"] = "false";

        // The delete has to succeed, which shows the failed file stayed where it was dropped.
        Assert.True((await nextcloud.DeleteAsync($"Import/Transactions/{iban}/u.csv")).IsSuccessStatusCode);
        // Only the good file's row exists: the comma amount and the day.month date are read as
        // -12.50 and 2024-03-05. The valid row of the failed file was not saved.
        Assert.Equal(new[] { "2024-03-05 -12.50 Rent; March" }, await Api.Db.LoadData<string>(transactions, new { account }));
        var values = (await Api.Get<FieldTypeFiveModel>($"/api/v2/Fields/GetFieldTypeFiveById?fieldId={field.Id}")).Values;
        Assert.Equal((new DateTime(2024, 3, 1), 7.25m), (values.Single().Date, values.Single().Value));
        // The imported file is no longer in its drop folder.
        Assert.Equal(HttpStatusCode.NotFound, (await nextcloud.GetAsync($"Import/Transactions/{iban}/t{iban}.csv")).StatusCode);
    }
}
