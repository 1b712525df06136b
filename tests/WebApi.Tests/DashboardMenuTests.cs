/*
 * Round trips dashboards and the menu through the v2 API: create, read, update, delete, checking
 * the stored state after each step.
 */
using DataAccess.Dashboards.Model;
using DataAccess.Menu.Model;

namespace WebApi.Tests;

public class DashboardMenuTests
{
    [Fact]
    public async Task CreatesReadsUpdatesAndDeletesDashboards()
    {
        const string url = "/api/v2/Dashboard";
        // The dashboard's Data is a string of JSON and is expected back character for character.
        var id = await Api.Post<int>($"{url}/CreateDashboard", new { name = "Home", data = "{\"widgets\":[1]}" });
        Assert.Contains(await Api.Get<List<Dashboard>>($"{url}/GetDashboards"), d => d.Id == id && d.Name == "Home");
        Assert.Equal("{\"widgets\":[1]}", (await Api.Get<Dashboard>($"{url}/GetDashboardById?dashboardId={id}")).Data);

        await Api.Send(HttpMethod.Patch, $"{url}/UpdateDashboard", new { id, name = "Home", data = "{}" });
        Assert.Equal("{}", (await Api.Get<Dashboard>($"{url}/GetDashboardById?dashboardId={id}")).Data);

        await Api.Send(HttpMethod.Delete, $"{url}/DeleteDashboard?dashboardId={id}");
        // After the delete, the lookup by id fails.
        Assert.False((await Api.Send(HttpMethod.Get, $"{url}/GetDashboardById?dashboardId={id}")).IsSuccessStatusCode);
    }

    [Fact]
    public async Task CreatesUpdatesAndDeletesTheMenuInPositionOrder()
    {
        const string url = "/api/v2/Menu";
        // The menu is one shared list, so it is cleared first to drop items from earlier runs.
        await Api.Send(HttpMethod.Delete, $"{url}/DeleteCompleteMenu");
        // The items are posted as B then A and read back as A then B, ordered by position.
        await Api.Send(HttpMethod.Post, $"{url}/CreateMenu", new[] { new { name = "B", link = "/b", position = 2 }, new { name = "A", link = "/a", position = 1 } });
        var menu = await Api.Get<List<MenuItem>>($"{url}/GetMenu");
        Assert.Equal(new[] { "A", "B" }, menu.Select(item => item.Name));

        // Moving A to position 3 as C puts it after B.
        await Api.Send(HttpMethod.Patch, $"{url}/UpdateMenu", new[] { new { menu[0].Id, name = "C", link = "/c", position = 3 } });
        Assert.Equal(new[] { "B", "C" }, (await Api.Get<List<MenuItem>>($"{url}/GetMenu")).Select(item => item.Name));

        await Api.Send(HttpMethod.Delete, $"{url}/DeleteCompleteMenu");
        Assert.Empty(await Api.Get<List<MenuItem>>($"{url}/GetMenu"));
    }
}
