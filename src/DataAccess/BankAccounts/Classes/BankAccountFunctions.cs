/*
 * Lists every bank account with one query over bank_accounts, in Id order, mapping each column
 * onto BankAccount.
 */
using DataAccess.BankAccounts.Model;

namespace DataAccess.BankAccounts.Classes;

public class BankAccountFunctions : IBankAccountFunctions
{
    private readonly SqlDataAccess _db;

    public BankAccountFunctions(SqlDataAccess db)
    {
        _db = db;
    }

    public Task<List<BankAccount>> GetBankAccounts() => _db.LoadData<BankAccount>("SELECT * FROM bank_accounts ORDER BY Id");
}
