/*
 * Wakes every 30 minutes and starts report pre-calculation only when the
 * BackgroundTasks:ReportPreCalculator setting is true and the local hour equals the hour of
 * _preCalculationTime. Pause moves the next tick. Because _dueTime is stored, a later StartAsync
 * keeps that delay.
 */
using DataAccess.Reports;
using HfmAnalyticsDotNet.Calculations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace WebApi.BackgroundTasks;

public class ReportPreCalculator : IHostedService, IDisposable
{
    private readonly CalculatorController _calculatorController;
    private readonly IConfiguration _config;
    private Timer? _timer = null;
    TimeSpan _period = TimeSpan.FromMinutes(30);
    TimeSpan _dueTime = TimeSpan.Zero;
    /// <summary>
    /// Only the Hour is compared, so 0 selects the hour from midnight to 00:59. With a 30-minute
    /// period a start at 14:10 ticks at 00:10 and 00:40, giving two pre-calculations that night.
    /// </summary>
    TimeOnly _preCalculationTime = new TimeOnly(0, 0);

    public ReportPreCalculator(CalculatorController calculatorController, IConfiguration config)
    {
        _calculatorController = calculatorController;
        _config = config;
    }

    private async void CalculateReportsAsync(object? state)
    {
        TimeOnly timeNow = TimeOnly.FromDateTime(DateTime.Now);
        if (!_config.GetValue<bool>("BackgroundTasks:ReportPreCalculator")  || timeNow.Hour != _preCalculationTime.Hour)
            return;

        try
        {
            await _calculatorController.StartPreCalculation();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }
    /// <summary>
    /// The existing timer is disposed before a new one is created, so repeated starts leave a
    /// single timer. Both the host and the controller call this method.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Start the timer
        _timer?.Dispose();
        _timer = new Timer(
            CalculateReportsAsync,
            null,
            _dueTime,
            _period);

        return Task.CompletedTask;
    }
    public Task StopAsync(CancellationToken cancellationToken)
    {
        // Stop the timer
        _timer?.Change(Timeout.Infinite, 0);

        return Task.CompletedTask;
    }
    /// <summary>
    /// Example: Pause(15) delays the next tick by 15 minutes, after which ticks come every 30
    /// minutes.
    /// </summary>
    public void Pause(int minutes)
    {
        _dueTime = TimeSpan.FromMinutes(minutes);
        _timer?.Change(_dueTime, _period);
    }
    public void Dispose()
    {
        // Dispose the timer
        _timer?.Dispose();
    }

}
