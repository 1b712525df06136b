/*
 * Manages report pages through ReportPageFunctions. It lists them, creates one from a name, an
 * icon id and a list of report ids, updates those three values for an existing id, or deletes one
 * by id. Any exception becomes a problem response with status 500 and the exception message.
 */
using Asp.Versioning;
using DataAccess.ReportPage.Classes;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class ReportPageController : ControllerBase
{
    private readonly ReportPageFunctions _reportPageFunctions;

    public ReportPageController(ReportPageFunctions reportPageFunctions)
    {
        _reportPageFunctions = reportPageFunctions;
    }

    [HttpGet]
    public async Task<IActionResult> Get()
    {
        try
        {
            var reportPages = await _reportPageFunctions.GetReportPages();

            return Ok(reportPages);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> Create(string name, int iconId, List<int> reportIds)
    {
        try
        {
            int newId = await _reportPageFunctions.CreateReportPage(name, iconId, reportIds);

            // The id returned by CreateReportPage is sent back as the response body, so the caller
            // can use it for Update and Delete.
            return Ok(newId);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPatch]
    public async Task<IActionResult> Update(int id, string name, int iconId, List<int> reportIds)
    {
        try
        {
            // Update answers 200 with no body.
            await _reportPageFunctions.UpdateReportPage(id, name, iconId, reportIds);

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpDelete]
    public async Task<IActionResult> Delete(int id)
    {
        try
        {
            await _reportPageFunctions.DeleteReportPage(id);

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }
}
