/*
 * Serves one GET action that fetches the bank account list from the injected service and returns
 * it as JSON with status 200. Any exception becomes a problem response instead.
 */
using Asp.Versioning;
using DataAccess.BankAccounts;
using DataAccess.BankAccounts.Model;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class BankAccountController : ControllerBase
{
    private readonly IBankAccountFunctions _bankAccountFunctions;
    public BankAccountController(IBankAccountFunctions bankAccountFunctions) => _bankAccountFunctions = bankAccountFunctions;

    [HttpGet]
    public async Task<IActionResult> GetBankAccounts()
    {
        try
        {
            List<BankAccount> bankAccounts = await _bankAccountFunctions.GetBankAccounts();
            return Ok(bankAccounts);
        }
        catch (Exception e)
        {
            // Only the exception message reaches the client, as a 500 problem details body.
            return Problem(e.Message);
        }
    }
}
