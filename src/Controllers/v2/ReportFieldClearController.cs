/*
 * Exposes three parameterless DELETE actions that wipe reports, fields or both through
 * ReportFieldClearFunctions. Each answers 200 when the call completes, or 500 with the exception
 * message when it throws.
 */
using Asp.Versioning;
using DataAccess.ReportFieldClear;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class ReportFieldClearController : ControllerBase
{
    private readonly ReportFieldClearFunctions _reportFieldClearFunctions;

    public ReportFieldClearController(ReportFieldClearFunctions reportFieldClearFunctions)
    {
        _reportFieldClearFunctions = reportFieldClearFunctions;
    }

    [HttpDelete]
    public async Task<IActionResult> DeleteAllReportAndFields()
    {
        try
        {
            // Clearing both goes through one DeleteAllReportAndFields call rather than calling
            // DeleteAllReports and DeleteAllFields in turn.
            await _reportFieldClearFunctions.DeleteAllReportAndFields();

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpDelete]
    public async Task<IActionResult> DeleteAllReports()
    {
        try
        {
            await _reportFieldClearFunctions.DeleteAllReports();

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpDelete]
    public async Task<IActionResult> DeleteAllFields()
    {
        try
        {
            await _reportFieldClearFunctions.DeleteAllFields();

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }
}
