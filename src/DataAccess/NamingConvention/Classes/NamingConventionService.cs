using System.Text.RegularExpressions;

namespace DataAccess.NamingConvention.Classes;

public class NamingConventionService : INamingConventionService
{
    /// <summary>
    /// Trims the name and turns each run of white space into one space.
    /// </summary>
    public string CleanName(string name) => Regex.Replace(name.Trim(), @"\s+", " ");
}
