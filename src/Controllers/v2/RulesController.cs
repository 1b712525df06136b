/*
 * Lists all rules and applies them on request through RuleService. Failures are logged at Critical
 * level with the full exception. The client receives only a fixed message with status 500, so
 * exception details stay in the log.
 */
using Asp.Versioning;
using DataAccess.Rules.Model;
using DataAccess.Rules.Services;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class RulesController : ControllerBase
{
    private readonly ILogger<RulesController> _logger;
    private readonly RuleService _ruleService;

    public RulesController(ILogger<RulesController> logger, RuleService ruleService)
    {
        _logger = logger;
        _ruleService = ruleService;
    }


    [HttpGet]
    public async Task<IActionResult> GetAll()
    {
        try
        {
            var rules = await _ruleService.GetAllRules();

            return Ok(rules);
        }
        catch (Exception e)
        {
            _logger.LogCritical(e, "Error while loading Rules.");
            return Problem("Error while loading Rules.", statusCode: 500);
        }
    }

    [HttpPatch]
    public async Task<IActionResult> EnforceRules()
    {
        try
        {
            // EnforceRules is a PATCH that takes no input; RuleService does all the work, and the
            // action answers 200 with no body.
            await _ruleService.EnforceRules();
            
            return Ok();
        }
        catch (Exception e)
        {
            _logger.LogCritical(e, "Error while enforcing Rules.");
            return Problem("Error while enforcing Rules.", statusCode: 500);
        }
    }
}
