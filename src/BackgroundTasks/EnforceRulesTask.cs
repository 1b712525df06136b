/*
 * Calls RuleService.EnforceRules at startup and then every two minutes, logging when each run
 * starts and ends and any exception it throws.
 */
using DataAccess.Rules.Services;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace WebApi.BackgroundTasks;

public class EnforceRulesTask : IHostedService, IDisposable
{
    private Timer? _timer = null;
    private readonly ILogger _logger;
    private readonly RuleService _ruleService;
    private readonly TimeSpan _timerDelay = TimeSpan.FromMinutes(2);

    public EnforceRulesTask(ILogger<EnforceRulesTask> logger, RuleService ruleService)
    {
        _logger = logger;
        _ruleService = ruleService;
    }

    /// <summary>
    /// This is an async void callback, so the catch must stay. An exception escaping an async void
    /// method is rethrown on the thread pool rather than returned to the timer, and that can end
    /// the process.
    /// </summary>
    private async void EnforceRules(object? state)
    {
        try
        {
            _logger.LogInformation("Starting to enforce categorization rules.");
            await _ruleService.EnforceRules();
            _logger.LogInformation("Categorization rules have been enforced.");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An error occured while enforcing categorization rules.");
        }
    }
    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Start the timer
        
        // Enforces the rules every 2 minutes
        _timer = new Timer(EnforceRules,
        null,
        TimeSpan.Zero,
        _timerDelay);

        return Task.CompletedTask;
    }
    public Task StopAsync(CancellationToken cancellationToken)
    {
        // Stop the timer
        _timer?.Change(Timeout.Infinite, 0);

        return Task.CompletedTask;
    }
    public void Dispose()
    {
        // Dispose the timer
        _timer?.Dispose();
    }
}
