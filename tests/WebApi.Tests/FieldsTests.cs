/*
 * Covers the field endpoints. Fields of each kind are read through both route versions, and
 * filtering by name and type is checked. Every field type is created, updated and deleted. Types
 * whose data is only query values are handled in one loop; types with a body list or an account
 * list are handled one by one.
 */
using System.Net;
using System.Text.Json;
using DataAccess.Fields.Model;

namespace WebApi.Tests;

public class FieldsTests
{
    private const string Url = "/api/v2/Fields";

    [Fact]
    public async Task ReadsFieldsInBothVersions()
    {
        var five = await Api.Post<FieldTypeFiveModel>($"{Url}/CreateFieldTypeFive?name=Five&customRow=c&previousValue=false",
            new[] { new { date = "2024-03-01", value = 3.5 } });
        // The formula field refers to the type five field, which ties the read checks below
        // together.
        var zero = await Api.Post<FieldTypeZeroModel>($"{Url}/CreateFieldTypeZero?name=Zero&customRow=c&previousValue=false&cumulate=false",
            new[] { new { fieldId = five.Id, @operator = "+" } });
        var reportId = await Api.NewReport(zero.Id);

        foreach (var prefix in new[] { "/api/Fields", Url })
        {
            Assert.Contains(await Api.Get<List<FieldModel>>($"{prefix}/Get"), field => field.Id == five.Id);
            Assert.Contains(await Api.Get<List<Field>>($"{prefix}/GetSimpleFields"), field => field.Id == zero.Id && field.Type == 0);
            Assert.Equal("Five", (await Api.Get<FieldModel>($"{prefix}/GetById?fieldId={five.Id}")).Name);
            // The type comes back as 5 for the type five field.
            Assert.Equal(5, (await Api.Get<FieldModel>($"{prefix}/GetByIdAndType?fieldId={five.Id}")).Type);
            // The report holds only the formula field.
            Assert.Equal(new[] { zero.Id }, (await Api.Get<List<FieldModel>>($"{prefix}/GetByReportId?reportId={reportId}")).Select(f => f.Id));
            Assert.Equal(five.Id, (await Api.Get<FieldTypeZeroModel>($"{prefix}/GetFieldTypeZeroById?fieldId={zero.Id}")).FormularValues[0].FieldId);
            Assert.Equal(3.5m, (await Api.Get<FieldTypeFiveModel>($"{prefix}/GetFieldTypeFiveById?fieldId={five.Id}")).Values.Single().Value);
            // With withValueProperty=false, the dated values are left out.
            Assert.Empty((await Api.Get<FieldTypeFiveModel>($"{prefix}/GetFieldTypeFiveById?fieldId={five.Id}&withValueProperty=false")).Values);
        }
        Assert.Equal(HttpStatusCode.NotFound, (await Api.Send(HttpMethod.Get, $"{Url}/GetById?fieldId=0")).StatusCode);
    }

    [Fact]
    public async Task FiltersByNameAndTypeAndLoadsDetails()
    {
        // The name is "Filter " followed by 32 hex digits.
        var name = Api.Unique("Filter");
        var one = await Api.Post<FieldTypeOneModel>($"{Url}/CreateFieldTypeOne?name={name}&customRow=c&previousValue=false&value=2");
        var six = await Api.Post<FieldTypeSixModel>($"{Url}/CreateFieldTypeSix?name={name}&customRow=c&previousValue=false&idKonten=1,2");

        // name[7..] drops the seven characters "Filter ", so the search uses only the unique hex
        // part. An empty type list adds no type limit, and the two fields come back in creation
        // order.
        var byName = await Api.Post<List<FieldModel>>($"{Url}/GetFieldsByFilter?searchValue={name[7..]}", Array.Empty<int>());
        Assert.Equal(new[] { one.Id, six.Id }, byName.Select(field => field.Id));
        // Limiting to type 6 leaves only the account field.
        var byType = await Api.Post<List<FieldModel>>($"{Url}/GetFieldsByFilter?searchValue={name}", new[] { 6 });
        Assert.Equal(six.Id, byType.Single().Id);

        // The answer's shape depends on the type, so it is read as raw JSON. The account list
        // comes back as the stored string.
        var details = await Api.Post<JsonElement>($"{Url}/GetFieldWithDetails", new { id = six.Id, type = 6 });
        Assert.Equal("1,2", details.GetProperty("idKonten").GetString());
    }

    [Fact]
    public async Task CreatesUpdatesAndDeletesEachType()
    {
        foreach (var (name, type) in new[] { ("One", 1), ("Two", 2), ("Three", 3), ("Four", 4), ("Seven", 7), ("Nine", 9) })
        {
            // Every type in the loop accepts the same query, value included.
            var created = await Api.Post<JsonElement>($"{Url}/CreateFieldType{name}?name=A&customRow=c&previousValue=false&value=3&description=d");
            var id = created.GetProperty("id").GetInt32();
            var updated = await Api.Call<JsonElement>(HttpMethod.Put, $"{Url}/UpdateFieldType{name}?id={id}&name=B&customRow=e&previousValue=true&value=4");
            Assert.Equal(("B", "e", true, type), (updated.GetProperty("name").GetString(), updated.GetProperty("customRow").GetString(),
                updated.GetProperty("previousValue").GetBoolean(), updated.GetProperty("type").GetInt32()));
            // Only types One to Four are checked for a value.
            if (type < 5)
                Assert.Equal(4m, updated.GetProperty("value").GetDecimal());
            Assert.True(await Api.Call<bool>(HttpMethod.Delete, $"{Url}/DeleteFieldType{name}?id={id}"));
        }

        var part = await Api.Post<FieldModel>($"{Url}/CreateFieldTypeSeven?name=P&customRow=c&previousValue=false");
        var zero = await Api.Post<FieldTypeZeroModel>($"{Url}/CreateFieldTypeZero?name=Z&customRow=c&previousValue=false&cumulate=false",
            new[] { new { fieldId = part.Id, @operator = "+" } });
        // The update replaces the whole formula list and keeps the operators in the order given.
        zero = await Api.Call<FieldTypeZeroModel>(HttpMethod.Put, $"{Url}/UpdateFieldTypeZero?id={zero.Id}&name=Z&customRow=c&previousValue=false&cumulate=true",
            new[] { new { fieldId = part.Id, @operator = "+" }, new { fieldId = part.Id, @operator = "/" } });
        Assert.True(zero.Cumulate);
        Assert.Equal(new[] { "+", "/" }, zero.FormularValues.Select(value => value.Operator));

        // Updating a type Seven field through the type One route gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Api.Send(HttpMethod.Put, $"{Url}/UpdateFieldTypeOne?id={part.Id}&name=X&customRow=c&previousValue=false&value=1")).StatusCode);
        var five = await Api.Post<FieldTypeFiveModel>($"{Url}/CreateFieldTypeFive?name=F&customRow=c&previousValue=false", new[] { new { date = "2024-01-31", value = 1 } });
        five = await Api.Call<FieldTypeFiveModel>(HttpMethod.Put, $"{Url}/UpdateFieldTypeFive?id={five.Id}&name=F&customRow=c&previousValue=false",
            new[] { new { date = "2024-02-01", value = 2 }, new { date = "2024-02-02", value = 3 } });
        // The update replaces the dated values, so the 31 January value is gone.
        Assert.Equal(new[] { 2m, 3m }, five.Values.Select(value => value.Value));

        var six = await Api.Call<FieldTypeSixModel>(HttpMethod.Put, $"{Url}/UpdateFieldTypeSix?id={(await Api.Post<FieldModel>($"{Url}/CreateFieldTypeSix?name=S&customRow=c&previousValue=false&idKonten=1")).Id}&name=S&customRow=c&previousValue=false&idKonten=2,3");
        Assert.Equal("2,3", six.IdKonten);

        var eight = await Api.Post<FieldTypeEightModel>($"{Url}/CreateFieldTypeEight?name=G&customRow=c&previousValue=false&displaySum=false",
            new[] { new { id = part.Id, name = "P", customRow = "c" } });
        eight = await Api.Call<FieldTypeEightModel>(HttpMethod.Put, $"{Url}/UpdateFieldTypeEight?id={eight.Id}&name=G&customRow=c&previousValue=false&displaySum=true",
            new[] { new { id = six.Id, name = "S", customRow = "c" }, new { id = part.Id, name = "P", customRow = "c" } });
        Assert.True(eight.DisplaySum);
        // Children come back in the order given in the update.
        Assert.Equal(new[] { six.Id, part.Id }, eight.Childs.Select(child => child.Id));

        foreach (var (name, id) in new[] { ("Zero", zero.Id), ("Five", five.Id), ("Six", six.Id), ("Eight", eight.Id) })
            Assert.True(await Api.Call<bool>(HttpMethod.Delete, $"{Url}/DeleteFieldType{name}?id={id}"));
        // Deleting a type Seven field through the type Eight route answers false with a success
        // status.
        Assert.False(await Api.Call<bool>(HttpMethod.Delete, $"{Url}/DeleteFieldTypeEight?id={part.Id}"));
    }
}
