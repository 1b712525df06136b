/*
 * Moves reports and fields in and out of the system as files. Imports hand an uploaded file's
 * stream to IImportExportFunctions.ImportHreFile, and an ExportType selects report or field
 * handling. Exports ask IImportExportFunctions for a DownloadExportDataModel, either from an id
 * list or from posted models. Export then wraps the model's JSON text in a single-entry ZIP
 * download. The actions turn exceptions from IImportExportFunctions into error responses.
 */
using Asp.Versioning;
using DataAccess.Fields.Model;
using DataAccess.ImportExport;
using DataAccess.ImportExport.Model;
using DataAccess.Reports.Model;
using Microsoft.AspNetCore.Mvc;
using System.IO.Compression;
using System.Text;
using WebApi.Model.DataTransferObjects;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class ImportExportController : ControllerBase
{
    private readonly IImportExportFunctions _importExportFunctions;

    public ImportExportController(IImportExportFunctions importExportFunctions)
    {
        _importExportFunctions = importExportFunctions;
    }

    [HttpPost]
    public async Task<IActionResult> ImportReport(IFormFile file, bool copyFields = false)
    {
        // Only report imports forward copyFields; ImportFields leaves it at the default false.
        var result = await ImportHreFile(file, ExportType.Report, copyFields);
        return result;
    }

    [HttpPost]
    public async Task<IActionResult> ImportFields(IFormFile file)
    {
        var result = await ImportHreFile(file, ExportType.Field);
        return result;
    }

    private async Task<IActionResult> ImportHreFile(IFormFile file, ExportType exportType, bool copyFields = false)
    {
        // An empty upload is rejected with 400 before any stream is opened or any import work
        // starts.
        if (file.Length == 0)
            return BadRequest("Es wurde kein Datei hochgeladen.");

        try
        {
            await _importExportFunctions.ImportHreFile(file.OpenReadStream(), exportType, copyFields);
            return Ok("Die Export-Datei wurde erfolgreich importiert.");
        }
        catch (Exception ex)
        {
            // The full exception goes to the console, while the client receives status 500 with a
            // German prefix followed only by ex.Message.
            Console.WriteLine(ex);
            return StatusCode(500, "Fehler beim Verarbeiten der ZIP-Datei: " + ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> ExportReportsByIds(ExportParameterDto exportParameterDto)
    {
        try
        {
            // RemoveAfterExportIds travels with the id list into GetExportReportData, and Export
            // packs the returned data.
            var result = await _importExportFunctions.GetExportReportData(exportParameterDto.ExportIds, exportParameterDto.RemoveAfterExportIds);
            return Export(result);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> ExportReports(List<ReportModel> reports)
    {
        try
        {
            var result = await _importExportFunctions.GetExportReportData(reports);
            return Export(result);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> ExportFieldsByIds(ExportParameterDto exportParameterDto)
    {
        try
        {
            var result = await _importExportFunctions.GetExportFieldData(exportParameterDto.ExportIds, exportParameterDto.RemoveAfterExportIds);
            return Export(result);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> ExportFields(List<FieldModel> fields)
    {
        try
        {
            var result = await _importExportFunctions.GetExportFieldData(fields);
            return Export(result);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    /// <summary>
    /// Builds a ZIP that holds one entry named data.FileName with the UTF-8 bytes of data.JsonData,
    /// sent as application/octet-stream under that same download name. The using block around the
    /// ZipArchive must close before memoryStream.ToArray(), because the archive writes its central
    /// directory when disposed; reading earlier would give an incomplete ZIP. ToArray still works
    /// after the disposal closes the MemoryStream.
    /// </summary>
    private FileContentResult Export(DownloadExportDataModel data)
    {
        // String in Byte Array umwandeln
        byte[] jsonData = Encoding.UTF8.GetBytes(data.JsonData);

        // MemoryStream für die ZIP-Datei erstellen
        var memoryStream = new MemoryStream();

        // ZIP-Datei erstellen
        using (ZipArchive zip = new ZipArchive(memoryStream, ZipArchiveMode.Create))
        {
            var jsonFile = zip.CreateEntry(data.FileName);

            // Byte Array in die ZIP-Datei schreiben
            using (var originalFileStream = new MemoryStream(jsonData))
            using (Stream jsonFileStream = jsonFile.Open())
            {
                originalFileStream.CopyTo(jsonFileStream);
            }
        }

        // ZIP-Datei als FileContentResult zurückgeben
        return new FileContentResult(memoryStream.ToArray(), "application/octet-stream")
        {
            FileDownloadName = data.FileName
        };
    }

    [HttpPost]
    public async Task<IActionResult> CleanNamingOfReportAndFields()
    {
        try
        {
            // Whatever CleanNamingOfReportAndFields returns becomes the 200 response body.
            var result = await _importExportFunctions.CleanNamingOfReportAndFields();
            return Ok(result);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }
}
