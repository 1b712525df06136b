/*
 * Holds a list of export ids that the constructor requires, plus an optional, nullable second id
 * list.
 */
namespace WebApi.Model.DataTransferObjects;

public class ExportParameterDto
{
    public ExportParameterDto(List<int> exportIds)
    {
        ExportIds = exportIds;
    }

    public List<int> ExportIds { get; set; }
    public List<int>? RemoveAfterExportIds { get; set; }
}
