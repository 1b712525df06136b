/*
 * Provides version 2 create, read, update and delete endpoints for dashboards, delegating every
 * operation to the concrete dashboard service. Each returns the service's result, or a bare 200
 * for update and delete. Any exception becomes a 500 problem response with the exception message.
 */
using Asp.Versioning;
using DataAccess.Dashboards;
using DataAccess.Dashboards.Model;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class DashboardController : ControllerBase
{
    /// <summary>
    /// The service is injected as the concrete class rather than an interface. Program registers it
    /// as a singleton, so one instance serves all requests.
    /// </summary>
    private readonly DashboardFunctions _dashboardFunctions;

    public DashboardController(DashboardFunctions dashboardFunctions) => _dashboardFunctions = dashboardFunctions;

    [HttpGet]
    public async Task<IActionResult> GetDashboards()
    {
        try
        {
            List<Dashboard> dashboards = await _dashboardFunctions.GetDashboards();
            return Ok(dashboards);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }
    
    [HttpGet]
    public async Task<IActionResult> GetDashboardById(int dashboardId)
    {
        try
        {
            Dashboard dashboard = await _dashboardFunctions.GetDashboardById(dashboardId);
            return Ok(dashboard);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> CreateDashboard([FromBody] Dashboard newDashboard)
    {
        try
        {
            // The body of the 200 response is just the new id as a JSON number.
            int newDashboardId = await _dashboardFunctions.CreateDashboard(newDashboard);
            return Ok(newDashboardId);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }
    
    /// <summary>
    /// Dashboard is a complex type, so [ApiController] binds it from the request body even without
    /// [FromBody].
    /// </summary>
    [HttpPatch]
    public async Task<IActionResult> UpdateDashboard(Dashboard dashboard)
    {
        try
        {
            await _dashboardFunctions.UpdateDashboardData(dashboard);
            return Ok();
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }
    
    /// <summary>
    /// Returns 200 once the service call completes; only an exception changes the status.
    /// </summary>
    [HttpDelete]
    public async Task<IActionResult> DeleteDashboard(int dashboardId)
    {
        try
        {
            await _dashboardFunctions.DeleteDashboardById(dashboardId);
            return Ok();
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }
}
