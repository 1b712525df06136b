/*
 * Serves reports and their timespans from IReportFunctions and drives report pre-calculation.
 * Pre-calculation of all reports or of a single report runs through CalculatorController. The
 * automatic cycle is stopped, started or paused through ReportPreCalculator. Actions that look up
 * a report id map ArgumentException to 404 and other exceptions to 500, each carrying the
 * exception message.
 */
using Asp.Versioning;
using DataAccess.Reports;
using HfmAnalyticsDotNet.Calculations;
using Microsoft.AspNetCore.Mvc;
using WebApi.BackgroundTasks;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class ReportsController : ControllerBase
{
    private readonly IReportFunctions _reportFunctions;
    private readonly CalculatorController _calculatorController;
    private readonly ReportPreCalculator _reportPreCalculator;

    public ReportsController(
        IReportFunctions reportFunctions,
        CalculatorController calculatorController,
        ReportPreCalculator reportPreCalculator)
    {
        _reportFunctions = reportFunctions;
        _calculatorController = calculatorController;
        _reportPreCalculator = reportPreCalculator;
    }


    [HttpGet]
    public async Task<IActionResult> Get()
    {
        try
        {
            var reports = await _reportFunctions.GetReports();

            return Ok(reports);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpGet]
    public async Task<IActionResult> GetById(int reportId)
    {
        try
        {
            // The ArgumentException handler must stay above the general Exception handler, since
            // C# rejects a catch clause that an earlier, broader clause already covers.
            var report = await _reportFunctions.GetReportById(reportId);

            return Ok(report);
        }
        catch (ArgumentException ex)
        {
            return Problem(ex.Message, statusCode: 404);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> PreCalcReports()
    {
        try
        {
            // StartPreCalculation runs on CalculatorController, separately from the
            // ReportPreCalculator that the Stop, Start and Pause actions control.
            await _calculatorController.StartPreCalculation();

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> PreCalcReport(int reportId)
    {
        try
        {
            await _calculatorController.PreCalcReport(reportId);

            return Ok();
        }
        catch (ArgumentException ex)
        {
            return Problem(ex.Message, statusCode: 404);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public IActionResult StopAutomaticPreCalc()
    {
        try
        {
            // The Task from StopAsync is not awaited and no cancellation token is given, so Ok
            // returns without waiting for the stop to finish. Only exceptions thrown synchronously
            // by the call reach the catch.
            _reportPreCalculator.StopAsync(default);
            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public IActionResult StartAutomaticPreCalc()
    {
        try
        {
            // As with stopping, StartAsync is called without awaiting its Task, so the 200 answer
            // does not mean the start has completed.
            _reportPreCalculator.StartAsync(default);
            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public IActionResult PauseAutomaticPreCalc(int minutes)
    {
        try
        {
            // minutes is passed through without a range check.
            _reportPreCalculator.Pause(minutes);
            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpGet]
    public async Task<IActionResult> GetTimespansByReportIdWithGlobals(int reportId)
    {
        try
        {
            var timespanList = await _reportFunctions.GetTimespansByReportIdWithGlobals(reportId);

            return Ok(timespanList);
        }
        catch (ArgumentException ex)
        {
            return Problem(ex.Message, statusCode: 404);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> SaveNewTimespanOrderByIntList(int reportId, int[] timespanIdArray)
    {
        try
        {
            // The stored order is cleared first, then each id is saved with its array index as
            // position: for [7, 3, 9] the rows become 7 at 0, 3 at 1 and 9 at 2. An empty array
            // runs only the clear.
            await _reportFunctions.ClearCurrentTimespanOrderOfReport(reportId);

            for (int i = 0; i < timespanIdArray.Length; i++)
            {
                // Each save is awaited before the next, so rows are written in array order. An id
                // that appears twice is saved once per occurrence, with different positions.
                await _reportFunctions.SaveNewTimespanOrderRow(reportId, timespanIdArray[i], i);
            }

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }
}
