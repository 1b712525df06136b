namespace DataAccess.Clone.Model;

public class CloneOptions
{
    /// <summary>
    /// The name of the copy; without it the copy is named "&lt;name&gt; (Kopie)".
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// For reports: copy the fields too, else the copy links the same fields.
    /// </summary>
    public bool CloneFields { get; set; }
}
