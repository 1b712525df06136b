/*
 * Reads and changes the navigation menu through MenuFunctions. GET returns the stored menu, POST
 * creates it and PATCH updates it from a JSON list of MenuItem in the request body, and DELETE
 * removes the whole menu. Each action answers 200 on success, or a problem response with status
 * 500 and the exception message on any exception.
 */
using Asp.Versioning;
using DataAccess.Menu;
using DataAccess.Menu.Model;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class MenuController : ControllerBase
{
    private readonly MenuFunctions _menuFunctions;

    public MenuController(MenuFunctions menuFunctions)
    {
        _menuFunctions = menuFunctions;
    }

    [HttpGet]
    public async Task<IActionResult> GetMenu()
    {
        try
        {
            var menus = await _menuFunctions.GetMenu();

            return Ok(menus);
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPost]
    public async Task<IActionResult> CreateMenu([FromBody] List<MenuItem> menuItems)
    {
        try
        {
            await _menuFunctions.CreateMenu(menuItems);

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }

    [HttpPatch]
    public async Task<IActionResult> UpdateMenu([FromBody] List<MenuItem> menuItems)
    {
        try
        {
            // The whole posted list goes to UpdateMenu in one call; the controller neither splits
            // nor checks the items.
            await _menuFunctions.UpdateMenu(menuItems);

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }


    [HttpDelete]
    public async Task<IActionResult> DeleteCompleteMenu()
    {
        try
        {
            await _menuFunctions.DeleteCompleteMenu();

            return Ok();
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }
}
