/*
 * Provides version 2 read endpoints over the category hierarchy, under routes of the form
 * api/v2/Category/{action}. Each action is a thin wrapper that forwards its query-string arguments
 * to the injected category service and returns the result as JSON. Every action catches any
 * exception and answers with a 500 problem response carrying only the message, so service errors
 * never escape unhandled. The one POST action takes no input and returns the list of field models
 * the service produces.
 */
using Asp.Versioning;
using DataAccess.Category;
using DataAccess.Category.Model;
using DataAccess.Fields.Model;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers.v2;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/[controller]/[action]")]
[ApiController]
public class CategoryController : ControllerBase
{
    private readonly ICategoryFunctions _categoryFunctions;

    public CategoryController(ICategoryFunctions categoryFunctions) =>
        _categoryFunctions = categoryFunctions;

    [HttpGet]
    public async Task<IActionResult> GetFullCategoryTree()
    {
        try
        {
            CategoryTreeModel fullModel = await _categoryFunctions.GetFullCategoryTree();
            return Ok(fullModel);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    /// <summary>
    /// subCategoryId, like the other simple parameters here, is bound from the query string. A
    /// missing value binds as 0, and [ApiController] rejects an unparsable one with a 400 before
    /// this method runs.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetCategoryTreeSortedBySubCategoryIdSearch(int subCategoryId)
    {
        try
        {
            CategoryTreeModel sortedCategoryTree =
                await _categoryFunctions.GetCategoryTreeSortedBySubCategoryIdSearch(subCategoryId);
            return Ok(sortedCategoryTree);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    /// <summary>
    /// The parameter name bhId is the query-string key clients must send, so renaming it changes
    /// the public contract.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetCategoryTreeSortedByMainCategoryIdSearch(int bhId)
    {
        try
        {
            CategoryTreeModel sortedCategoryTree =
                await _categoryFunctions.GetCategoryTreeSortedByMainCategoryIdSearch(bhId);
            return Ok(sortedCategoryTree);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    [HttpGet]
    public async Task<IActionResult> GetCategoryTreeSortedByIndustrySegmentIdSearch(int id)
    {
        try
        {
            CategoryTreeModel sortedCategoryTree =
                await _categoryFunctions.GetCategoryTreeSortedByIndustrySegmentIdSearch(id);
            return Ok(sortedCategoryTree);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    /// <summary>
    /// Takes no arguments and returns the service's segment list directly.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetIndustrySegments()
    {
        try
        {
            List<IndustrySegment> industrySegments = await _categoryFunctions.GetIndustrySegments();
            return Ok(industrySegments);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    [HttpGet]
    public async Task<IActionResult> GetMainCategories(string industrySegmentName)
    {
        try
        {
            List<MainCategory> mainCategories = await _categoryFunctions.GetMainCategories(industrySegmentName);
            return Ok(mainCategories);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    /// <summary>
    /// Both names come from the query string and are passed to the service unchanged.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetSubCategories(string industrySegmentName, string mainCategoryName)
    {
        try
        {
            List<SubCategory> subCategories =
                await _categoryFunctions.GetSubCategories(industrySegmentName, mainCategoryName);
            return Ok(subCategories);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }

    /// <summary>
    /// This is a POST with no body, and the returned field models are serialized as they are.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> CategoriesToFields()
    {
        try
        {
            List<FieldModel> fieldModels = await _categoryFunctions.CategoriesToFields();
            return Ok(fieldModels);
        }
        catch (Exception e)
        {
            return Problem(e.Message);
        }
    }
}
