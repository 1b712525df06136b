/*
 * Reads and writes the menu items in the menu_items table, listed by Position with Id breaking
 * ties.
 */
using DataAccess.Menu.Model;

namespace DataAccess.Menu;

public class MenuFunctions
{
    private readonly SqlDataAccess _db;

    public MenuFunctions(SqlDataAccess db)
    {
        _db = db;
    }

    public Task<List<MenuItem>> GetMenu() => _db.LoadData<MenuItem>("SELECT * FROM menu_items ORDER BY Position, Id");

    /// <summary>
    /// Dapper runs the statement once for each item in the list; the items' Id is not written, so
    /// the database assigns it.
    /// </summary>
    public Task CreateMenu(List<MenuItem> menuItems) =>
        _db.SaveData("INSERT INTO menu_items (Name, Link, Position) VALUES (@Name, @Link, @Position)", menuItems);

    public Task UpdateMenu(List<MenuItem> menuItems) =>
        _db.SaveData("UPDATE menu_items SET Name = @Name, Link = @Link, Position = @Position WHERE Id = @Id", menuItems);

    public Task DeleteCompleteMenu() => _db.SaveData("DELETE FROM menu_items");
}
