/*
 * Row of bank_accounts; its strings default to empty rather than null.
 */
namespace DataAccess.BankAccounts.Model;

public class BankAccount
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Iban { get; set; } = "";
}
