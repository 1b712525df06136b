/*
 * Provides version 2 POST endpoints that ask the injected clone service to copy a report or a
 * field by id. Each returns the resulting model as JSON and maps any exception to a 500 problem
 * response.
 */
using Asp.Versioning;
using DataAccess.Clone;
using DataAccess.Clone.Model;
using DataAccess.Fields.Model;
using DataAccess.Reports.Model;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class CloneController : ControllerBase
{
    private readonly ICloneFunctions _cloneFunctions;

    public CloneController(ICloneFunctions cloneFunctions) => _cloneFunctions = cloneFunctions;

    /// <summary>
    /// reportId is read from the query string, and options, a complex type, comes from the body.
    /// When no options are supplied, the null default is passed to the service unchanged.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> CloneReport(int reportId, CloneOptions? options = null)
    {
        try
        {
            ReportModel clonedReport = await _cloneFunctions.CloneReport(reportId, options);
            return Ok(clonedReport);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> CloneField(int fieldId, CloneOptions? options = null)
    {
        try
        {
            FieldModel clonedField = await _cloneFunctions.CloneField(fieldId, options);
            return Ok(clonedField);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }
}
