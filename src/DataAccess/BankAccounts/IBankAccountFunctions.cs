/*
 * Read access to bank accounts, implemented by BankAccountFunctions.
 */
using DataAccess.BankAccounts.Model;

namespace DataAccess.BankAccounts;

public interface IBankAccountFunctions
{
    Task<List<BankAccount>> GetBankAccounts();
}
