namespace DataAccess.Dashboards.Model;

public class Dashboard
{
    public int Id { get; set; }
    public string Name { get; set; } = "";

    /// <summary>
    /// The client's JSON, stored as sent.
    /// </summary>
    public string Data { get; set; } = "";
}
