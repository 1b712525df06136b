/*
 * Exposes report reads, report pre-calculation and control of the ReportPreCalculator timer over
 * HTTP. The same endpoints also read and reorder a report's timespans. Every action is reachable
 * both as api/Reports/{action} and as api/v1.0/Reports/{action}.
 */
using Asp.Versioning;
using DataAccess.Reports;
using DataAccess.Reports.Model;
using HfmAnalyticsDotNet.Calculations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using WebApi.BackgroundTasks;

namespace WebApi.Controllers.v1
{
    [ApiVersion("1.0")]
    [Route("api/[controller]/[action]")]
    [Route("api/v{version:apiVersion}/[controller]/[action]")]
    [ApiController]
    public class ReportsController : ControllerBase
    {
        private readonly IReportFunctions _reportFunctions;
        private readonly CalculatorController _calculatorController;
        private readonly ReportPreCalculator _reportPreCalculator;

        public ReportsController(IReportFunctions reportFunctions, CalculatorController calculatorController, ReportPreCalculator reportPreCalculator)
        {
            _reportFunctions = reportFunctions;
            _calculatorController = calculatorController;
            _reportPreCalculator = reportPreCalculator;
        }

        [HttpGet]
        public async Task<IEnumerable<ReportModel>> Get()
        {
            var reports = await _reportFunctions.GetReports();
            return reports;
        }
        [HttpGet]
        public async Task<ReportModel> GetById(int reportId)
        {
            var report = await _reportFunctions.GetReportById(reportId);
            return report;
        }
        /// <summary>
        /// Runs the full pre-calculation directly, whatever the schedule, hour or config flag of
        /// ReportPreCalculator.
        /// </summary>
        [HttpPost]
        public async Task PreCalcReports()
        {
            await _calculatorController.StartPreCalculation();
        }
        [HttpPost]
        public async Task PreCalcReport(int reportId)
        {
            await _calculatorController.PreCalcReport(reportId);
        }
        /// <summary>
        /// StopAsync and StartAsync complete synchronously, so their returned tasks are ignored.
        /// The fresh CancellationToken is never cancelled, and neither method reads it.
        /// </summary>
        [HttpPost]
        public void StopAutomaticPreCalc()
        {
            _reportPreCalculator.StopAsync(new CancellationToken());
        }
        [HttpPost]
        public void StartAutomaticPreCalc()
        {
            _reportPreCalculator.StartAsync(new CancellationToken());
        }
        /// <summary>
        /// Forwards minutes directly, so the pause length is the delay before the next tick, not a
        /// full suspension of the schedule.
        /// </summary>
        [HttpPost]
        public void PauseAutomaticPreCalc(int minutes)
        {
            _reportPreCalculator.Pause(minutes);
        }
        [HttpGet]
        public async Task<List<ReportTimespan>> GetTimespansByReportIdWithGlobals(int reportId)
        {
            var timespans = await _reportFunctions.GetTimespansByReportIdWithGlobals(reportId);
            return timespans;
        }
        /// <summary>
        /// Replaces the whole order. The stored order is cleared first, then one row is written per
        /// id, using the id's array index as its position. Example: [7, 3, 9] stores 7 at 0, 3 at 1
        /// and 9 at 2. An empty array leaves the report with no order rows. Rows are saved one at a
        /// time, each awaited before the next.
        /// </summary>
        [HttpPost]
        public async Task SaveNewTimespanOrderByIntList(int reportId, int[] timespanIdArray)
        {
            await _reportFunctions.ClearCurrentTimespanOrderOfReport(reportId);
            for (int i = 0; i < timespanIdArray.Length; i++)
            {
                await _reportFunctions.SaveNewTimespanOrderRow(reportId, timespanIdArray[i], i);
            }
        }
    }
}
