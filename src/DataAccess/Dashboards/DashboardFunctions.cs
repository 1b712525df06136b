/*
 * Stores dashboards as a name plus the client's data string, with each method issuing a single
 * statement on the dashboards table.
 */
using DataAccess.Dashboards.Model;

namespace DataAccess.Dashboards;

public class DashboardFunctions
{
    private readonly SqlDataAccess _db;

    public DashboardFunctions(SqlDataAccess db)
    {
        _db = db;
    }

    public Task<List<Dashboard>> GetDashboards() => _db.LoadData<Dashboard>("SELECT * FROM dashboards ORDER BY Id");

    /// <summary>
    /// A missing id throws ArgumentException instead of answering null.
    /// </summary>
    public async Task<Dashboard> GetDashboardById(int dashboardId) =>
        (await _db.LoadData<Dashboard>("SELECT * FROM dashboards WHERE Id = @dashboardId", new { dashboardId })).FirstOrDefault()
        ?? throw new ArgumentException($"Dashboard {dashboardId} does not exist.");

    /// <summary>
    /// Answers the int that InsertData returns for the new row.
    /// </summary>
    public Task<int> CreateDashboard(Dashboard dashboard) =>
        _db.InsertData("INSERT INTO dashboards (Name, Data) VALUES (@Name, @Data)", dashboard);

    /// <summary>
    /// Only Data is written, so a changed Name on the argument is not stored.
    /// </summary>
    public Task UpdateDashboardData(Dashboard dashboard) =>
        _db.SaveData("UPDATE dashboards SET Data = @Data WHERE Id = @Id", dashboard);

    public Task DeleteDashboardById(int dashboardId) =>
        _db.SaveData("DELETE FROM dashboards WHERE Id = @dashboardId", new { dashboardId });
}
