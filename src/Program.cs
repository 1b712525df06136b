/*
 * Starts the web API. It registers controllers, API versioning, Swagger generation, the
 * data-access and calculation services and three background tasks in the container, then builds
 * the app and runs the HTTP pipeline until shutdown. All service registration must finish before
 * Build, after which the container is fixed. Swagger JSON and the Swagger UI are served only in
 * the Development environment.
 */
using Asp.Versioning;
using DataAccess;
using DataAccess.AutomatedImports;
using DataAccess.AutomatedImports.Classes;
using DataAccess.BankAccounts;
using DataAccess.BankAccounts.Classes;
using DataAccess.Category;
using DataAccess.Category.Classes;
using DataAccess.Clone;
using DataAccess.Clone.Classes;
using DataAccess.Dashboards;
using DataAccess.Fields;
using DataAccess.Fields.Classes;
using DataAccess.ImportExport;
using DataAccess.ImportExport.Classes;
using DataAccess.Menu;
using DataAccess.NamingConvention;
using DataAccess.NamingConvention.Classes;
using DataAccess.Periods;
using DataAccess.Periods.Classes;
using DataAccess.ReportFieldClear;
using DataAccess.ReportPage.Classes;
using DataAccess.Reports;
using DataAccess.Reports.Classes;
using DataAccess.Rules.Services;
using HfmAnalyticsDotNet.AutomatedImports;
using HfmAnalyticsDotNet.Calculations;
using HfmAnalyticsDotNet.NextCloud;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.OpenApi.Models;
using WebApi.BackgroundTasks;
using WebApi.Swagger;

namespace WebApi;

internal class Program
{
    private static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        builder.Services
            .AddControllers()
            .AddJsonOptions(options =>
            {
                // Enums are written and read as their names instead of numbers in every
                // controller's JSON.
                options.JsonSerializerOptions.Converters.Add(
                    new System.Text.Json.Serialization.JsonStringEnumConverter());
            });

        // Required for API versioning
        builder.Services.AddEndpointsApiExplorer();

        builder.Services.AddApiVersioning(options =>
                {
                    // Requests that give no version are treated as version 1.0.
                    options.AssumeDefaultVersionWhenUnspecified = true;
                    // Default version when a route does not specify one
                    options.DefaultApiVersion = new ApiVersion(majorVersion: 1, minorVersion: 0);
                    // Reports (deprecated) API versions in response headers
                    options.ReportApiVersions = true;
                })
            .AddApiExplorer(options =>
            {
                // Formats each version's group name, so 1.0 becomes v1 and 2.0 becomes v2,
                // matching the two SwaggerDoc names registered below.
                options.GroupNameFormat = "'v'VVV";
                // Replaces the {version:apiVersion} route token with the actual version in
                // explored routes, so documents show paths like api/v2/Dashboard/GetDashboards.
                options.SubstituteApiVersionInUrl = true;
            });

        // Register the Swagger generator, defining one or more Swagger documents
        builder.Services.AddSwaggerGen(c =>
        {
            c.SwaggerDoc("v1", new OpenApiInfo { Title = "HfM-Analytics DotNet API Version 1", Version = "v1" });
            c.SwaggerDoc("v2", new OpenApiInfo { Title = "HfM-Analytics DotNet API Version 2", Version = "v2" });
            // When two actions share a method and path in one document, only the first is kept
            // instead of the generator throwing.
            c.ResolveConflictingActions(apiDescriptions => apiDescriptions.First());
        });

        //Register DataAccess
        builder.Services.AddTransient<SqlDataAccess>();
        // Transient registrations give a new instance each time they are resolved. The singletons
        // below are built once and shared by all concurrent requests and background tasks.
        builder.Services.AddTransient<MenuFunctions>();
        builder.Services.AddSingleton<INamingConventionService, NamingConventionService>();
        builder.Services.AddSingleton<IReportFunctions, ReportFunctions>();
        builder.Services.AddSingleton<IReportTimespanFunctions, ReportTimespanFunctions>();
        builder.Services.AddSingleton<IFieldFunctions, FieldFunctions>();
        builder.Services.AddSingleton<ICloneFunctions, CloneFunctions>();
        builder.Services.AddSingleton<ReportPageFunctions>();
        builder.Services.AddSingleton<ICategoryFunctions, CategoryFunctions>();
        builder.Services.AddSingleton<IBankAccountFunctions, BankAccountFunctions>();
        builder.Services.AddSingleton<IImportExportFunctions, ImportExportFunctions>();
        builder.Services.AddSingleton<ReportFieldClearFunctions>();
        builder.Services.AddSingleton<DashboardFunctions>();
        builder.Services.AddSingleton<IPeriodFunctions, PeriodFunctions>();
        builder.Services.AddTransient<IAutomatedImportFunctions, AutomatedImportFunctions>();

        // Register Hfm-Analytics-DotNet
        builder.Services.AddSingleton<CalculatorController>();
        builder.Services.AddSingleton<NcConnector>();
        builder.Services.AddSingleton<CustomImportService>();

        // Services
        builder.Services.AddSingleton<RuleService>();

        // Background tasks
        builder.Services.AddSingleton<ReportPreCalculator>();
        // Registering the singleton first and resolving it here makes the host start the same
        // instance that other services can inject. AddHostedService<T>() alone would create a
        // separate instance.
        builder.Services.AddHostedService(p => p.GetRequiredService<ReportPreCalculator>());
        builder.Services.AddSingleton<AutomatedImportTask>();
        builder.Services.AddHostedService(p => p.GetRequiredService<AutomatedImportTask>());
        builder.Services.AddSingleton<EnforceRulesTask>();
        builder.Services.AddHostedService(p => p.GetRequiredService<EnforceRulesTask>());


        var app = builder.Build();

        // Configure the HTTP request pipeline.
        if (app.Environment.IsDevelopment())
        {
            app.UseSwagger();

            app.UseSwaggerUI(options =>
            {
                // Adds one UI endpoint per discovered version group. The relative path resolves
                // under the UI's own route to each version's swagger.json.
                var descriptions = app.DescribeApiVersions();

                // Build a swagger endpoint for each discovered API version
                foreach (var description in descriptions)
                {
                    options.SwaggerEndpoint($"./{description.GroupName}/swagger.json",
                        description.GroupName);
                }
            });
        }

        // HTTP requests are redirected to HTTPS before they reach the controllers.
        app.UseHttpsRedirection();

        app.UseAuthorization();

        app.MapControllers();

        // Blocks until the host shuts down, which also stops the hosted background tasks.
        app.Run();
    }
}
