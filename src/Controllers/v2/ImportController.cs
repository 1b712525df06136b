/*
 * Triggers the same manual import as the version 1 controller, through the same
 * AutomatedImportTask call. It answers 200 OK on success, or a problem response with status 500
 * carrying the exception message if anything throws.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using WebApi.BackgroundTasks;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class ImportController : ControllerBase
{
    private readonly AutomatedImportTask _automatedImportTask;

    public ImportController(AutomatedImportTask automatedImportTask)
    {
        _automatedImportTask = automatedImportTask;
    }

    [HttpPost]
    public async Task<IActionResult> StartImportProcess()
    {
        try
        {
            await _automatedImportTask.StartManuelImportHandler();
            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }
}
