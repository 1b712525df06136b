/*
 * Exposes version 2.0 HTTP endpoints that read, filter, create, update and delete fields of
 * several numbered types, and that return calculated report values shaped as table, line or pie
 * output. Each action forwards its arguments to one of two collaborators stored by the
 * constructor: IFieldFunctions for field data, or CalculatorController for report calculation. A
 * successful result is wrapped in a 200 response. Failures become problem-details responses. Most
 * actions map ArgumentException to 404 and any other exception to 500, but some catch only
 * Exception, so there an ArgumentException also becomes 500. Actions that receive a list of child
 * items first pass it through DeserializeJson, which rebuilds the list by a JSON round trip before
 * the data layer sees it.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using DataAccess.Fields;
using HfmAnalyticsDotNet.Calculations;
using HfmAnalyticsDotNet.GlobalModel;
using DataAccess.Fields.Model;

namespace WebApi.Controllers.v2
{
    /// <summary>
    /// Attribute routing builds each URL from the version, the controller name without its
    /// Controller suffix and the method name. For example, GetById under version 2.0 answers at
    /// api/v2/Fields/GetById, with fieldId read from the query string.
    /// </summary>
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/[controller]/[action]")]
    [ApiController]
    public class FieldsController : ControllerBase
    {
        /// <summary>
        /// Field data access for every field action. The controller checks none of the arguments it
        /// forwards here, so any validation, and the choice of which inputs throw
        /// ArgumentException, is made behind this interface.
        /// </summary>
        private readonly IFieldFunctions _fieldFunctions;
        /// <summary>
        /// Used by exactly four actions (Calc, GetReportValues, GetReportValuesLine and
        /// GetReportValuesPie) to run CalculateReport. One of the report's Format methods then
        /// shapes the result for the response.
        /// </summary>
        private readonly CalculatorController _calculatorController;

        /// <summary>
        /// Both collaborators are stored as given and never replaced, so every request handled by
        /// this instance works through the same two references.
        /// </summary>
        public FieldsController(IFieldFunctions fieldFunctions, CalculatorController calculatorController)
        {
            _fieldFunctions = fieldFunctions;
            _calculatorController = calculatorController;
        }

        /// <summary>
        /// Returns the list from GetFields unchanged. An empty list still gives 200, with an empty
        /// JSON array as the body.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Get()
        {
            try
            {
                List<FieldModel> ret = await _fieldFunctions.GetFields();

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                // ArgumentException is reported as 404, with its message as the problem detail.
                // This catch must stay above the general one, because C# rejects a catch clause
                // placed after a catch for one of its base types.
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                // Any other exception becomes a problem response with the default status 500, and
                // its message is returned as the detail.
                return Problem(ex.Message);
            }
        }

        /// <summary>
        /// Returns Field objects rather than FieldModel, and catches only Exception, so an
        /// ArgumentException raised here ends as 500 instead of 404.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetSimpleFields()
        {
            try
            {
                List<Field> ret = await _fieldFunctions.GetSimpleFields();

                return Ok(ret);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetById(int fieldId)
        {
            try
            {
                // The id is passed through unchanged. Whether an unknown id produces
                // ArgumentException, and so a 404, depends entirely on GetFieldById.
                FieldModel ret = await _fieldFunctions.GetFieldById(fieldId);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        /// <summary>
        /// searchValue is an empty string when the caller omits it. The call below takes the search
        /// text first and the type list second, the reverse of this signature. For example,
        /// allowedTypes [1, 5] with no search value becomes GetFieldsByFilter("", [1, 5]).
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> GetFieldsByFilter(IEnumerable<int> allowedTypes, string searchValue = "")
        {
            try
            {
                List<FieldModel> ret = await _fieldFunctions.GetFieldsByFilter(searchValue, allowedTypes);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> GetFieldWithDetails(FieldModel field)
        {
            try
            {
                // ret is dynamic, so nothing about its shape is checked at compile time. Ok
                // serializes whatever run-time object GetFieldWithDetails returns.
                dynamic ret = await _fieldFunctions.GetFieldWithDetails(field);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        /// <summary>
        /// Calls the same GetFieldById with the same single argument as GetById, so for any fieldId
        /// both actions give the same response.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetByIdAndType(int fieldId)
        {
            try
            {
                FieldModel ret = await _fieldFunctions.GetFieldById(fieldId);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetByReportId(int reportId)
        {
            try
            {
                // reportId is forwarded unchanged. An id that GetFieldsByReportId treats as
                // invalid surfaces as 404 only if it throws ArgumentException.
                List<FieldModel> ret = await _fieldFunctions.GetFieldsByReportId(reportId);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Calc(int reportId)
        {
            try
            {
                // The calculation uses fixed arguments false, 6 and CalculationScale.Month instead
                // of caller-chosen dates or scale. GetReportValues below uses the overload that
                // takes an explicit date range and scale.
                var report = await _calculatorController.CalculateReport(reportId, false, 6, CalculationScale.Month);
                // FormatForTable is awaited, while FormatForLine and FormatForPie below are called
                // synchronously.
                var finalOutput = await report.FormatForTable();
                return Ok(finalOutput);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetReportValues(int reportId, CalculationScale scale, string startdate, string enddate)
        {
            try
            {
                // Each date string must match d.M.yyyy exactly: one- or two-digit day, one- or
                // two-digit month and a four-digit year, separated by dots. Any other form throws
                // FormatException, and a null string throws ArgumentNullException. With only the
                // general catch in this action, both end as 500.
                var startDate = System.DateOnly.ParseExact(startdate, "d.M.yyyy");
                // Parsed independently of startDate. The two dates are never compared here, so how
                // an end date before the start date is treated depends on CalculateReport.
                var endDate = System.DateOnly.ParseExact(enddate, "d.M.yyyy");
                // Same false flag as Calc, but with the parsed range and the scale chosen by the
                // caller.
                var report = await _calculatorController.CalculateReport(reportId, false, startDate, endDate, scale);
                var finalOutput = await report.FormatForTable();
                return Ok(finalOutput);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> GetReportValuesLine(int reportId, CalculationScale scale, string startdate, string enddate, List<DashboardFieldParam> fields)
        {
            try
            {
                // The dates follow the same d.M.yyyy rule and failure path as in GetReportValues.
                var startDate = System.DateOnly.ParseExact(startdate, "d.M.yyyy");
                var endDate = System.DateOnly.ParseExact(enddate, "d.M.yyyy");
                // The calculation does not receive fields. The report is computed for the whole
                // reportId, and fields reaches only the formatting step.
                var report = await _calculatorController.CalculateReport(reportId, false, startDate, endDate, scale);
                var finalOutput = report.FormatForLine(fields);
                return Ok(finalOutput);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> GetReportValuesPie(int reportId, CalculationScale scale, string startdate, string enddate, List<DashboardFieldParam> fields)
        {
            try
            {
                var startDate = System.DateOnly.ParseExact(startdate, "d.M.yyyy");
                var endDate = System.DateOnly.ParseExact(enddate, "d.M.yyyy");
                // Identical to GetReportValuesLine up to this point. Only the formatting call that
                // follows differs.
                var report = await _calculatorController.CalculateReport(reportId, false, startDate, endDate, scale);
                var finalOutput = report.FormatForPie(fields);
                return Ok(finalOutput);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        private async Task<IActionResult> DeleteAllFields()
        {
            try
            {
                await _fieldFunctions.DeleteAllFields();
                return Ok();
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }

        }

        [HttpGet]
        public async Task<IActionResult> GetFieldTypeZeroById(int fieldId)
        {
            try
            {
                // Returns the type-specific FieldTypeZeroModel rather than the general FieldModel
                // that GetById returns.
                FieldTypeZeroModel ret = await _fieldFunctions.GetFieldTypeZeroById(fieldId);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        /// <summary>
        /// description comes last in this signature so that it can have a default, but it is passed
        /// second, right after name. The same reordering holds for every Create and Update action
        /// below, where the Update actions place id before name.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeZero(string name, string customRow, bool previousValue, bool cumulate, List<TypeZeroChild> formularValues, string description = "")
        {
            try
            {
                // formularValues is already a bound list. DeserializeJson hands
                // CreateFieldTypeZero a freshly built copy, so the data layer works on new objects
                // rather than the ones produced by model binding. A null list stays null.
                FieldTypeZeroModel ret = await _fieldFunctions.CreateFieldTypeZero(name, description, customRow, previousValue, cumulate, DeserializeJson<List<TypeZeroChild>>(formularValues));

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                // Writes the whole exception, stack trace included, to standard output before
                // responding. Among all these actions, only this one logs the exception; the
                // others return the message alone.
                System.Console.WriteLine(ex);
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeZero(int id, string name, string customRow, bool previousValue, bool cumulate, List<TypeZeroChild> formularValues, string description = "")
        {
            try
            {
                // The list is copied through DeserializeJson as in CreateFieldTypeZero. This
                // action has only the general catch, so an ArgumentException for an unknown id
                // ends as 500, not 404.
                FieldTypeZeroModel ret = await _fieldFunctions.UpdateFieldTypeZero(id, name, description, customRow, previousValue, cumulate, DeserializeJson<List<TypeZeroChild>>(formularValues));

                return Ok(ret);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeZero(int id)
        {
            try
            {
                // ret is whatever DeleteFieldTypeZero returns, sent as the body of the 200
                // response. This is the only type-specific delete without an ArgumentException
                // catch, so an ArgumentException here gives 500.
                var ret = await _fieldFunctions.DeleteFieldTypeZero(id);

                return Ok(ret);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeOne(string name, string customRow, bool previousValue, decimal value, string description = "")
        {
            try
            {
                // value is decimal for this type, while types two, three and four take an int
                // value.
                FieldTypeOneModel ret = await _fieldFunctions.CreateFieldTypeOne(name, description, customRow, previousValue, value);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeOne(int id, string name, string customRow, bool previousValue, decimal value, string description = "")
        {
            try
            {
                // The id selects the field to change. The remaining arguments follow the same
                // order as CreateFieldTypeOne, with description moved to second place.
                FieldTypeOneModel ret = await _fieldFunctions.UpdateFieldTypeOne(id, name, description, customRow, previousValue, value);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeOne(int id)
        {
            try
            {
                // The body of the 200 response is whatever DeleteFieldTypeOne returns. An
                // ArgumentException gives 404.
                var ret = await _fieldFunctions.DeleteFieldTypeOne(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeTwo(string name, string customRow, bool previousValue, int value, string description = "")
        {
            try
            {
                // Same argument shape as type one, except that value is an int.
                FieldTypeTwoModel ret = await _fieldFunctions.CreateFieldTypeTwo(name, description, customRow, previousValue, value);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeTwo(int id, string name, string customRow, bool previousValue, int value, string description = "")
        {
            try
            {
                // Forwards id and the new values. Which ids raise ArgumentException is decided by
                // UpdateFieldTypeTwo.
                FieldTypeTwoModel ret = await _fieldFunctions.UpdateFieldTypeTwo(id, name, description, customRow, previousValue, value);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeTwo(int id)
        {
            try
            {
                // The result of DeleteFieldTypeTwo becomes the response body as is.
                var ret = await _fieldFunctions.DeleteFieldTypeTwo(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeThree(string name, string customRow, bool previousValue, int value, string description = "")
        {
            try
            {
                // Same parameter list as CreateFieldTypeTwo; only the data-layer method and the
                // returned model differ.
                FieldTypeThreeModel ret = await _fieldFunctions.CreateFieldTypeThree(name, description, customRow, previousValue, value);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeThree(int id, string name, string customRow, bool previousValue, int value, string description = "")
        {
            try
            {
                // Mirrors UpdateFieldTypeTwo with the type-three method and model.
                FieldTypeThreeModel ret = await _fieldFunctions.UpdateFieldTypeThree(id, name, description, customRow, previousValue, value);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeThree(int id)
        {
            try
            {
                // ArgumentException gives 404; any other failure gives 500.
                var ret = await _fieldFunctions.DeleteFieldTypeThree(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeFour(string name, string customRow, bool previousValue, int value, string description = "")
        {
            try
            {
                // Same parameter list as types two and three, with an int value.
                FieldTypeFourModel ret = await _fieldFunctions.CreateFieldTypeFour(name, description, customRow, previousValue, value);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeFour(int id, string name, string customRow, bool previousValue, int value, string description = "")
        {
            try
            {
                // Mirrors the other int-valued updates; description is again passed second.
                FieldTypeFourModel ret = await _fieldFunctions.UpdateFieldTypeFour(id, name, description, customRow, previousValue, value);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeFour(int id)
        {
            try
            {
                // The result of DeleteFieldTypeFour becomes the response body unchanged.
                var ret = await _fieldFunctions.DeleteFieldTypeFour(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetFieldTypeFiveById(int fieldId, bool withValueProperty = true)
        {
            try
            {
                // withValueProperty is true when the query omits it, and it is forwarded as given.
                // This action catches only Exception, so an ArgumentException ends as 500.
                FieldTypeFiveModel ret = await _fieldFunctions.GetFieldTypeFiveById(fieldId, withValueProperty);

                return Ok(ret);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeFive(string name, string customRow, bool previousValue, List<FieldTypeFiveValue> values, bool withValueProperty = true, string description = "")
        {
            try
            {
                // values is copied through DeserializeJson before use. withValueProperty is passed
                // last, after the copied list, and defaults to true.
                FieldTypeFiveModel ret = await _fieldFunctions.CreateFieldTypeFive(name, description, customRow, previousValue, DeserializeJson<List<FieldTypeFiveValue>>(values), withValueProperty);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeFive(int id, string name, string customRow, bool previousValue, List<FieldTypeFiveValue> values, bool withValueProperty = true, string description = "")
        {
            try
            {
                // Same copy of values and the same withValueProperty default as
                // CreateFieldTypeFive, with id passed first.
                FieldTypeFiveModel ret = await _fieldFunctions.UpdateFieldTypeFive(id, name, description, customRow, previousValue, DeserializeJson<List<FieldTypeFiveValue>>(values), withValueProperty);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeFive(int id)
        {
            try
            {
                // The result of DeleteFieldTypeFive is returned as the response body.
                var ret = await _fieldFunctions.DeleteFieldTypeFive(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeSix(string name, string customRow, bool previousValue, string idKonten, string description = "")
        {
            try
            {
                // idKonten is a string and is forwarded unchanged, without parsing or checks.
                FieldTypeSixModel ret = await _fieldFunctions.CreateFieldTypeSix(name, description, customRow, previousValue, idKonten);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeSix(int id, string name, string customRow, bool previousValue, string idKonten, string description = "")
        {
            try
            {
                // Same argument order as CreateFieldTypeSix, preceded by id.
                FieldTypeSixModel ret = await _fieldFunctions.UpdateFieldTypeSix(id, name, description, customRow, previousValue, idKonten);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeSix(int id)
        {
            try
            {
                // ArgumentException gives 404; any other failure gives 500.
                var ret = await _fieldFunctions.DeleteFieldTypeSix(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeSeven(string name, string customRow, bool previousValue, string description = "")
        {
            try
            {
                // Takes no type-specific value, only name, description, customRow and
                // previousValue, and returns the general FieldModel. CreateFieldTypeNine has the
                // same shape.
                FieldModel ret = await _fieldFunctions.CreateFieldTypeSeven(name, description, customRow, previousValue);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeSeven(int id, string name, string customRow, bool previousValue, string description = "")
        {
            try
            {
                // Like the create call, it returns a general FieldModel rather than a
                // type-specific model.
                FieldModel ret = await _fieldFunctions.UpdateFieldTypeSeven(id, name, description, customRow, previousValue);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeSeven(int id)
        {
            try
            {
                // The result of DeleteFieldTypeSeven is sent as the response body.
                var ret = await _fieldFunctions.DeleteFieldTypeSeven(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeEight(string name, string customRow, bool previousValue, List<FieldModel> childs, bool displaySum, string description = "")
        {
            try
            {
                // childs is copied through DeserializeJson, so CreateFieldTypeEight receives new
                // FieldModel instances. displaySum has no default and is passed last.
                FieldTypeEightModel ret = await _fieldFunctions.CreateFieldTypeEight(name, description, customRow, previousValue, DeserializeJson<List<FieldModel>>(childs), displaySum);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeEight(int id, string name, string customRow, bool previousValue, List<FieldModel> childs, bool displaySum, string description = "")
        {
            try
            {
                // Same copy of childs as in CreateFieldTypeEight. id comes first and displaySum
                // last.
                FieldTypeEightModel ret = await _fieldFunctions.UpdateFieldTypeEight(id, name, description, customRow, previousValue, DeserializeJson<List<FieldModel>>(childs), displaySum);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeEight(int id)
        {
            try
            {
                // ArgumentException gives 404; any other failure gives 500.
                var ret = await _fieldFunctions.DeleteFieldTypeEight(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> CreateFieldTypeNine(string name, string customRow, bool previousValue, string description = "")
        {
            try
            {
                // Same shape as CreateFieldTypeSeven, with no type-specific value.
                FieldModel ret = await _fieldFunctions.CreateFieldTypeNine(name, description, customRow, previousValue);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdateFieldTypeNine(int id, string name, string customRow, bool previousValue, string description = "")
        {
            try
            {
                // Same shape as UpdateFieldTypeSeven, returning a general FieldModel.
                FieldModel ret = await _fieldFunctions.UpdateFieldTypeNine(id, name, description, customRow, previousValue);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        [HttpDelete]
        public async Task<IActionResult> DeleteFieldTypeNine(int id)
        {
            try
            {
                // The result of DeleteFieldTypeNine is returned as the response body.
                var ret = await _fieldFunctions.DeleteFieldTypeNine(id);

                return Ok(ret);
            }
            catch (System.ArgumentException ex)
            {
                return Problem(ex.Message, statusCode: 404);
            }
            catch (System.Exception ex)
            {
                return Problem(ex.Message);
            }
        }

        /// <summary>
        /// Returns a copy of value, made by serializing it to JSON and reading that text back as
        /// TValue with the same options. WriteAsString writes numbers as JSON strings, and
        /// AllowReadingFromString is what lets the read accept them back. Without it, the quoted
        /// numbers would make deserialization throw. Example: an item whose numeric property is 12
        /// is written with the value "12" and read back as 12. By default the serializer skips
        /// public fields, so only properties are carried into the copy.
        /// </summary>
        private TValue DeserializeJson<TValue>(TValue value)
    {
        // A new options object is built on every call. WriteIndented only adds whitespace to the
        // intermediate string and has no effect on the returned copy.
        var options = new System.Text.Json.JsonSerializerOptions
        {
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString |
                             System.Text.Json.Serialization.JsonNumberHandling.WriteAsString,
            WriteIndented = true
        };

        var jsonString = System.Text.Json.JsonSerializer.Serialize(value, options);
        // A null value serializes to the JSON literal null and comes back as null. The ! operator
        // only silences the nullable warning and adds no check.
        return System.Text.Json.JsonSerializer.Deserialize<TValue>(jsonString, options)!;
    }
    }
}
