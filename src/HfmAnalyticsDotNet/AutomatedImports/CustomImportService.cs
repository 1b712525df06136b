using System.Globalization;
using DataAccess.AutomatedImports;
using DataAccess.BankAccounts;
using HfmAnalyticsDotNet.NextCloud;

namespace HfmAnalyticsDotNet.AutomatedImports;

/// <summary>
/// Imports the CSV files dropped into the Nextcloud folders and moves each imported file to
/// Import/Archive/.
/// </summary>
public class CustomImportService
{
    private static readonly NumberFormatInfo DecimalComma = new() { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };
    private readonly NcConnector _ncConnector;
    private readonly IBankAccountFunctions _bankAccountFunctions;
    private readonly IAutomatedImportFunctions _automatedImportFunctions;

    public CustomImportService(NcConnector ncConnector, IBankAccountFunctions bankAccountFunctions,
        IAutomatedImportFunctions automatedImportFunctions)
    {
        _ncConnector = ncConnector;
        _bankAccountFunctions = bankAccountFunctions;
        _automatedImportFunctions = automatedImportFunctions;
    }

    public async Task CreateFolderStructure()
    {
        await _ncConnector.CreateFolder("Import/");
        await _ncConnector.CreateFolder("Import/Transactions/");
        foreach (var account in await _bankAccountFunctions.GetBankAccounts())
            await _ncConnector.CreateFolder($"Import/Transactions/{Uri.EscapeDataString(account.Iban)}/");
        await _ncConnector.CreateFolder("Import/CustomValues/");
        await _ncConnector.CreateFolder("Import/Archive/");
    }

    /// <summary>
    /// Rows "date;amount;purpose" of the files in each bank account's folder become uncategorized
    /// transactions of that account.
    /// </summary>
    public async Task ImportTransactions()
    {
        foreach (var account in await _bankAccountFunctions.GetBankAccounts())
        {
            await ImportFiles($"Import/Transactions/{Uri.EscapeDataString(account.Iban)}/",
                row => (Date: ParseDate(row[0]), Amount: ParseDecimal(row[1]), Purpose: row[2]),
                row => _automatedImportFunctions.InsertTransaction(account.Id, row.Date, row.Amount, row.Purpose));
        }
    }

    /// <summary>
    /// Rows "fieldId;date;value" are added to the values of that type 5 field.
    /// </summary>
    public Task ImportCustomValues() =>
        ImportFiles("Import/CustomValues/",
            row => (FieldId: int.Parse(row[0]), Date: ParseDate(row[1]), Value: ParseDecimal(row[2])),
            row => _automatedImportFunctions.InsertCustomValue(row.FieldId, row.Date, row.Value));

    /// <summary>
    /// Reads all rows of a file before its first insert, so that a file with a row that does not
    /// read adds nothing and stays in its folder.
    /// </summary>
    private async Task ImportFiles<TRow>(string folder, Func<string[], TRow> readRow, Func<TRow, Task> insertRow)
    {
        foreach (var fileName in await _ncConnector.GetFileNames(folder))
        {
            var path = folder + Uri.EscapeDataString(fileName);
            var lines = (await _ncConnector.GetFileContent(path))
                .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var rows = lines.Skip(1).Select(line => readRow(line.Split(';', 3))).ToList();
            foreach (var row in rows)
                await insertRow(row);
            await _ncConnector.MoveFile(path, "Import/Archive/" + Uri.EscapeDataString(fileName));
        }
    }

    private static DateTime ParseDate(string value) => DateTime.ParseExact(value.Trim(), "d.M.yyyy", CultureInfo.InvariantCulture);

    private static decimal ParseDecimal(string value) => decimal.Parse(value.Trim(), NumberStyles.Number, DecimalComma);
}
