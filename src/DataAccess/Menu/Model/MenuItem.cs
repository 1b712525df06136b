/*
 * One menu entry: its text, its target link and its sort position.
 */
namespace DataAccess.Menu.Model;

public class MenuItem
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Link { get; set; } = "";
    public int Position { get; set; }
}
