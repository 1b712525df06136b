/*
 * Exposes one POST action that runs AutomatedImportTask.StartManuelImportHandler on demand and
 * awaits it. Exceptions are not caught here, so they reach the ASP.NET Core error pipeline.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using WebApi.BackgroundTasks;

namespace WebApi.Controllers.v1;

[ApiVersion("1.0")]
[Route("api/[controller]/[action]")]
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
    public async Task StartImportProcess()
    {
        await _automatedImportTask.StartManuelImportHandler();
    }
}
