/*
 * Runs the custom import pipeline every ten minutes from startup, and on demand through
 * StartManuelImportHandler, as long as the BackgroundTasks:AutomatedImport setting is true. Each
 * run creates the folder structure, imports custom values and then transactions, awaiting each
 * step before the next. It then sends an HTTP GET to the rule-application endpoint. A failure of
 * that request is only written to the console.
 */
using DataAccess.Rules.Services;
using HfmAnalyticsDotNet.AutomatedImports;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace WebApi.BackgroundTasks;

public class AutomatedImportTask : IHostedService, IDisposable
{
    private Timer? _timer = null;
    private readonly CustomImportService _customImportService;
    private readonly IConfiguration _config;

    public AutomatedImportTask(CustomImportService customImportService, IConfiguration config)
    {
        _customImportService = customImportService;
        _config = config;
    }
    /// <summary>
    /// The manual flag only changes error handling: on timer runs the outer filter catches and
    /// prints any exception, while on manual runs exceptions reach the caller. The config check
    /// gates both kinds of run.
    /// </summary>
    private async Task HandleImports(bool manual)
    {
        try
        {
            // Verify whether automated imports are enabled
            var automatedImportEnabled = _config.GetValue<bool>("BackgroundTasks:AutomatedImport");
            if(!automatedImportEnabled)
            {
                return;
            }

            // Start automatic processing
            await _customImportService.CreateFolderStructure();
            await _customImportService.ImportCustomValues();
            await _customImportService.ImportTransactions();

            // Nested so that a failing rule request never reaches the outer handler, even on
            // manual runs.
            try
            {
                using HttpClient client = new HttpClient();
                using var response = await client.GetAsync("http://localhost/hfm/dbConnect/ruleFunctions.php?function=applyRules&apiKey=YOUR_API_KEY");
                response.EnsureSuccessStatusCode();
            }
            catch (Exception e)
            {
                // The rule endpoint belongs to the host application: its failure leaves the import done
                Console.WriteLine(e);
            }
        }
        catch (Exception e) when (!manual)
        {
            Console.WriteLine(e);
        }
    }
    public Task StartManuelImportHandler()
    {
        return HandleImports(true);
    }
    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Start the timer
        
        // Runs the imports every 10 minutes
        TimeSpan delayedTime = TimeSpan.FromMinutes(10);
        // The returned Task is discarded. On timer runs nothing escapes it, because the outer
        // catch takes every exception when manual is false. TimeSpan.Zero makes the first run
        // happen at startup.
        _timer = new Timer(state => HandleImports(false),
            null, 
            TimeSpan.Zero,
            delayedTime);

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
