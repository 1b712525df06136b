/*
 * Checks report calculation through the API on data built fresh for each test: categories, two
 * accounts and four 2023 bookings. Fields of the various types are created through the API and
 * collected in a report. Values are read back for each field as an array in period order, so each
 * expectation lists one value per month, quarter or year.
 */
using System.Net;
using DataAccess.Fields.Model;
using HfmAnalyticsDotNet.GlobalModel;

namespace WebApi.Tests;

public class CalculationTests
{
    private const string Fields = "/api/v2/Fields";

    /// <summary>
    /// A segment with one main category and two sub categories, two accounts and their transactions
    /// of 2023; answers the ids of the categories and accounts.
    /// </summary>
    private static async Task<(int Segment, int Main, int Sub, int AccountA, int AccountB)> Transactions()
    {
        var segment = await Api.Insert("INSERT INTO industry_segments (Name) VALUES ('S')");
        var main = await Api.Insert("INSERT INTO main_categories (IndustrySegmentId, Name) VALUES (@segment, 'M')", new { segment });
        var sub = await Api.Insert("INSERT INTO sub_categories (MainCategoryId, Name) VALUES (@main, 'C1')", new { main });
        var otherSub = await Api.Insert("INSERT INTO sub_categories (MainCategoryId, Name) VALUES (@main, 'C2')", new { main });
        var accountA = await Api.Insert("INSERT INTO bank_accounts (Name, Iban) VALUES ('A', 'DE01')");
        var accountB = await Api.Insert("INSERT INTO bank_accounts (Name, Iban) VALUES ('B', 'DE02')");
        // The four bookings: 100 on C1 in January and 50 on C2 in February from A. From B: -30
        // uncategorized in February and 10 on C1 in April. Every expected number below is a sum of
        // these.
        foreach (var (account, date, amount, category) in new[]
                 {
                     (accountA, "2023-01-15", 100m, (int?)sub), (accountA, "2023-02-10", 50m, otherSub),
                     (accountB, "2023-02-20", -30m, null), (accountB, "2023-04-05", 10m, sub)
                 })
        {
            await Api.Insert("INSERT INTO transactions (BankAccountId, BookingDate, Amount, Purpose, SubCategoryId) VALUES (@account, @date, @amount, 'p', @category)",
                new { account, date, amount, category });
        }
        return (segment, main, sub, accountA, accountB);
    }

    private static Task<FieldModel> Create(string type, string query, object? body = null) =>
        Api.Post<FieldModel>($"{Fields}/CreateFieldType{type}?name={type}&customRow=row&{query}", body);

    /// <summary>
    /// Maps each field id to its row's values in period order. ToDictionary throws if a field
    /// appears twice in the report.
    /// </summary>
    private static async Task<Dictionary<int, decimal?[]>> Table(int reportId, string scale, string start, string end, string prefix = Fields) =>
        (await Api.Get<List<ReportTableFormat>>($"{prefix}/GetReportValues?reportId={reportId}&scale={scale}&startdate={start}&enddate={end}"))
        .ToDictionary(row => row.FieldId, row => row.Values.Values.ToArray());

    [Fact]
    public async Task AnswersReportValuesAsTableLineAndPie()
    {
        var ids = await Transactions();
        // A type Two field takes a sub category id as its value.
        var sub = await Create("Two", $"previousValue=false&value={ids.Sub}");
        var one = await Create("One", "previousValue=false&value=2.5");
        var reportId = await Api.NewReport(sub.Id, one.Id);
        const string range = "scale=Month&startdate=1.1.2023&enddate=30.4.2023";

        // The old and the v2 routes must give the same answers.
        foreach (var prefix in new[] { "/api/Fields", Fields })
        {
            var table = await Api.Get<List<ReportTableFormat>>($"{prefix}/GetReportValues?reportId={reportId}&{range}");
            Assert.Equal(new[] { "01.2023", "02.2023", "03.2023", "04.2023" }, table[0].Values.Keys);
            Assert.Equal(("Two", 2, "row"), (table[0].Name, table[0].Type, table[0].CustomRow));
            // C1 has bookings only in January (100) and April (10). Months with no booking give 0,
            // not null.
            Assert.Equal(new decimal?[] { 100, 0, 0, 10 }, table[0].Values.Values);

            // The body picks the fields to draw; the labels still cover all four months.
            var line = await Api.Post<ReportLineFormat>($"{prefix}/GetReportValuesLine?reportId={reportId}&{range}", new[] { new { fieldId = one.Id } });
            Assert.Equal(4, line.Labels.Count);
            Assert.Equal(2.5m, line.Lines.Single(l => l.FieldId == one.Id).Values["03.2023"]);

            var pie = await Api.Post<List<ReportPieFormat>>($"{prefix}/GetReportValuesPie?reportId={reportId}&{range}", new[] { new { fieldId = sub.Id } });
            // The pie value is the field's four months summed: 100 + 0 + 0 + 10 = 110.
            Assert.Equal(110m, pie.Single().Value);

            // Without a range, the columns are expected to end with the current month, and six of
            // them hold the constant 2.5 of the second field.
            var calc = await Api.Get<List<ReportTableFormat>>($"{prefix}/Calc?reportId={reportId}");
            Assert.Equal(DateTime.Today.ToString("MM.yyyy"), calc[1].Values.Keys.Last());
            Assert.Equal(6, calc[1].Values.Values.Count(value => value == 2.5m));
        }

        Assert.Equal(HttpStatusCode.NotFound, (await Api.Send(HttpMethod.Get, $"{Fields}/Calc?reportId=0")).StatusCode);
        // An ISO start date gives a server error, while the day.month.year form used above
        // succeeds.
        Assert.Equal(HttpStatusCode.InternalServerError,
            (await Api.Send(HttpMethod.Get, $"{Fields}/GetReportValues?reportId={reportId}&scale=Month&startdate=2023-01-01&enddate=30.4.2023")).StatusCode);
    }

    [Fact]
    public async Task CalculatesEachFieldType()
    {
        var ids = await Transactions();
        var sub = await Create("Two", $"previousValue=false&value={ids.Sub}");
        var main = await Create("Three", $"previousValue=false&value={ids.Main}");
        var segment = await Create("Four", $"previousValue=false&value={ids.Segment}");
        var five = await Create("Five", "previousValue=false", new[] { new { date = "2023-02-01", value = 7 }, new { date = "2023-02-28", value = 1 } });
        var accounts = await Create("Six", $"previousValue=false&idKonten={ids.AccountA},{ids.AccountB}");
        var headline = await Create("Seven", "previousValue=false");
        var group = await Create("Eight", "previousValue=false&displaySum=true", new[] { new { id = sub.Id, customRow = "c", name = "n" }, new { id = five.Id, customRow = "c", name = "n" } });
        var hidden = await Create("Eight", "previousValue=false&displaySum=false", new[] { new { id = sub.Id, customRow = "c", name = "n" } });
        var empty = await Create("Nine", "previousValue=false");
        var values = await Table(await Api.NewReport(sub.Id, main.Id, segment.Id, five.Id, accounts.Id, headline.Id, group.Id, hidden.Id, empty.Id), "Month", "1.1.2023", "31.3.2023");

        Assert.Equal(new decimal?[] { 100, 0, 0 }, values[sub.Id]);
        // The main category adds both sub categories: January 100 (C1), February 50 (C2).
        Assert.Equal(new decimal?[] { 100, 50, 0 }, values[main.Id]);
        // The segment has only this main category, so it matches it.
        Assert.Equal(new decimal?[] { 100, 50, 0 }, values[segment.Id]);
        // Both dated values fall in February: 7 + 1 = 8.
        Assert.Equal(new decimal?[] { 0, 8, 0 }, values[five.Id]);
        // Accounts count all their bookings, uncategorized ones too: February is 50 + (-30) = 20.
        Assert.Equal(new decimal?[] { 100, 20, 0 }, values[accounts.Id]);
        Assert.Equal(new decimal?[] { null, null, null }, values[headline.Id]);
        // With displaySum the group adds its children, the sub field and the dated field: 100 + 0,
        // then 0 + 8, then 0.
        Assert.Equal(new decimal?[] { 100, 8, 0 }, values[group.Id]);
        // Without displaySum, and for headline and empty fields, every period is null.
        Assert.Equal(new decimal?[] { null, null, null }, values[hidden.Id]);
        Assert.Equal(new decimal?[] { null, null, null }, values[empty.Id]);
    }

    [Fact]
    public async Task CalculatesFormulasWithOperatorsCumulateAndPreviousValue()
    {
        var ids = await Transactions();
        var main = await Create("Three", $"previousValue=false&value={ids.Main}");
        var sub = await Create("Two", $"previousValue=false&value={ids.Sub}");
        var two = await Create("One", "previousValue=false&value=2");
        var previous = await Create("Two", $"previousValue=true&value={ids.Sub}");
        // The formula runs left to right with no precedence, each operator applied to its field.
        // January: 0 + 100 = 100, - 2 = 98, * 2 = 196, / 100 = 1.96. April: 10 - 2 = 8, * 2 = 16,
        // / 10 = 1.6.
        var formula = await Create("Zero", "previousValue=false&cumulate=false", new[]
        {
            new { fieldId = main.Id, @operator = "+" }, new { fieldId = two.Id, @operator = "-" },
            new { fieldId = two.Id, @operator = "*" }, new { fieldId = sub.Id, @operator = "/" }
        });
        var cumulated = await Create("Zero", "previousValue=false&cumulate=true", new[] { new { fieldId = sub.Id, @operator = "+" } });
        var values = await Table(await Api.NewReport(formula.Id, cumulated.Id, previous.Id), "Month", "1.1.2023", "30.4.2023");

        // In February and March the C1 divisor is 0, and those results are null.
        Assert.Equal(new decimal?[] { 1.96m, null, null, 1.6m }, values[formula.Id]);
        // Cumulate keeps a running total of C1 over the months: 100, 100, 100, 100 + 10.
        Assert.Equal(new decimal?[] { 100, 100, 100, 110 }, values[cumulated.Id]);
        // previousValue shows the month before. January is 0 because December 2022 has no booking,
        // and February shows January's 100.
        Assert.Equal(new decimal?[] { 0, 100, 0, 0 }, values[previous.Id]);
    }

    [Fact]
    public async Task CutsQuartersAndYearsClippedToTheRange()
    {
        var ids = await Transactions();
        var main = await Create("Three", $"previousValue=false&value={ids.Main}");
        var reportId = await Api.NewReport(main.Id);

        // The range clips Q1 to 16 January to 31 March, which drops the 100 of 15 January and
        // keeps 50. Q2 is clipped to 1 to 4 April, which drops the 10 of 5 April.
        var quarters = await Api.Get<List<ReportTableFormat>>($"{Fields}/GetReportValues?reportId={reportId}&scale=Quarter&startdate=16.1.2023&enddate=4.4.2023");
        Assert.Equal(new[] { "Q1 2023", "Q2 2023" }, quarters[0].Values.Keys);
        Assert.Equal(new decimal?[] { 50, 0 }, quarters[0].Values.Values);
        // Year 2023 starts on 16 January: 50 + 10 = 60. Year 2024 has no bookings.
        Assert.Equal(new decimal?[] { 60, 0 }, (await Table(reportId, "Year", "16.1.2023", "31.12.2024"))[main.Id]);
    }

    [Fact]
    public async Task PreCalculatesReportsAndAnswersTheKeptResult()
    {
        var one = await Create("One", "previousValue=false&value=1");
        var reportId = await Api.NewReport(one.Id);
        // A six-month timespan for the report, stored straight in the database.
        await Api.Insert("INSERT INTO report_timespans (ReportId, Name, Months) VALUES (@reportId, 'Half year', 6)", new { reportId });

        foreach (var (prefix, value) in new[] { ("/api/Reports", 2), ("/api/v2/Reports", 3) })
        {
            // Each pass stores a result while the field holds value - 1: 1 on the first pass, 2 on
            // the second.
            Assert.True((await Api.Send(HttpMethod.Post, $"{prefix}/PreCalcReport?reportId={reportId}")).IsSuccessStatusCode);
            await Api.Send(HttpMethod.Put, $"{Fields}/UpdateFieldTypeOne?id={one.Id}&name=One&customRow=row&previousValue=false&value={value}");
            // After the field changes, Calc still answers the stored old value, not a fresh
            // calculation.
            Assert.Equal(value - 1, (await Api.Get<List<ReportTableFormat>>($"{Fields}/Calc?reportId={reportId}"))[0].Values.Values.First());
            // Pre-calculating all reports replaces the stored result, so Calc now shows the new
            // value.
            Assert.True((await Api.Send(HttpMethod.Post, $"{prefix}/PreCalcReports")).IsSuccessStatusCode);
            Assert.Equal(value, (await Api.Get<List<ReportTableFormat>>($"{Fields}/Calc?reportId={reportId}"))[0].Values.Values.First());
            // Each control call only has to succeed, on both route versions.
            foreach (var control in new[] { "StopAutomaticPreCalc", "StartAutomaticPreCalc", "PauseAutomaticPreCalc?minutes=5" })
                Assert.True((await Api.Send(HttpMethod.Post, $"{prefix}/{control}")).IsSuccessStatusCode);
        }
        // A report id that does not exist gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Api.Send(HttpMethod.Post, "/api/v2/Reports/PreCalcReport?reportId=0")).StatusCode);
    }
}
