namespace DataAccess.AutomatedImports;

/// <summary>
/// The inserts of the automated imports.
/// </summary>
public interface IAutomatedImportFunctions
{
    Task InsertTransaction(int bankAccountId, DateTime bookingDate, decimal amount, string purpose);
    Task InsertCustomValue(int fieldId, DateTime date, decimal value);
}
