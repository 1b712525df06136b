/*
 * Copies reports and fields; null options means default names and shared report fields.
 */
using DataAccess.Clone.Model;
using DataAccess.Fields.Model;
using DataAccess.Reports.Model;

namespace DataAccess.Clone;

public interface ICloneFunctions
{
    Task<ReportModel> CloneReport(int reportId, CloneOptions? options);
    Task<FieldModel> CloneField(int fieldId, CloneOptions? options);
}
