/*
 * Writes the rows that automated imports produce, bank transactions and dated custom values for a
 * field, each with a single insert through the shared SqlDataAccess.
 */
namespace DataAccess.AutomatedImports.Classes;

public class AutomatedImportFunctions : IAutomatedImportFunctions
{
    private readonly SqlDataAccess _db;

    public AutomatedImportFunctions(SqlDataAccess db)
    {
        _db = db;
    }

    /// <summary>
    /// Adds an uncategorized transaction.
    /// </summary>
    public Task InsertTransaction(int bankAccountId, DateTime bookingDate, decimal amount, string purpose) =>
        _db.SaveData("INSERT INTO transactions (BankAccountId, BookingDate, Amount, Purpose) VALUES (@bankAccountId, @bookingDate, @amount, @purpose)",
            new { bankAccountId, bookingDate, amount, purpose });

    /// <summary>
    /// These rows go to field_values, where type-five fields keep their values, so updating that
    /// field through FieldFunctions deletes and rewrites them.
    /// </summary>
    public Task InsertCustomValue(int fieldId, DateTime date, decimal value) =>
        _db.SaveData("INSERT INTO field_values (FieldId, Date, Value) VALUES (@fieldId, @date, @value)",
            new { fieldId, date, value });
}
