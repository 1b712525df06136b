/*
 * One dated amount of a type-five field, stored in field_values.
 */
namespace DataAccess.Fields.Model;

public class FieldTypeFiveValue
{
    public DateTime Date { get; set; }
    public decimal Value { get; set; }
}
