/*
 * Normalizes a name before it is stored or compared.
 */
namespace DataAccess.NamingConvention;

public interface INamingConventionService
{
    string CleanName(string name);
}
