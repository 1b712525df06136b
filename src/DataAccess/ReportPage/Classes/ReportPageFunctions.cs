/*
 * Stores report pages and the ordered list of reports each one shows. Page rows go in
 * report_pages, and each shown report gets one link row in report_page_reports with its position.
 * Creating and updating both write links through SaveReportIds; updating first deletes the old
 * links.
 */
using DataAccess.ReportPage.Model;

namespace DataAccess.ReportPage.Classes;

public class ReportPageFunctions
{
    private readonly SqlDataAccess _db;

    public ReportPageFunctions(SqlDataAccess db)
    {
        _db = db;
    }

    public async Task<List<ReportPageModel>> GetReportPages()
    {
        var pages = await _db.LoadData<ReportPageModel>("SELECT Id, Name, IconId FROM report_pages ORDER BY Id");
        foreach (var page in pages)
        {
            // This runs one query per page. The page object itself supplies @Id, and Position
            // restores the saved order.
            page.ReportIds = await _db.LoadData<int>(
                "SELECT ReportId FROM report_page_reports WHERE ReportPageId = @Id ORDER BY Position", page);
        }
        return pages;
    }

    public async Task<int> CreateReportPage(string name, int iconId, List<int> reportIds)
    {
        // InsertData returns the new page's id, which the link rows need.
        var id = await _db.InsertData("INSERT INTO report_pages (Name, IconId) VALUES (@name, @iconId)", new { name, iconId });
        await SaveReportIds(id, reportIds);
        return id;
    }

    public async Task UpdateReportPage(int id, string name, int iconId, List<int> reportIds)
    {
        await _db.SaveData("UPDATE report_pages SET Name = @name, IconId = @iconId WHERE Id = @id", new { id, name, iconId });
        // The old links are removed first, so the new list fully replaces them.
        await _db.SaveData("DELETE FROM report_page_reports WHERE ReportPageId = @id", new { id });
        await SaveReportIds(id, reportIds);
    }

    public Task DeleteReportPage(int id) => _db.SaveData("DELETE FROM report_pages WHERE Id = @id", new { id });

    /// <summary>
    /// Position is the index in the list: reportIds [7, 3] give rows (id, 7, 0) and (id, 3, 1), and
    /// an empty list writes no rows.
    /// </summary>
    private Task SaveReportIds(int id, List<int> reportIds) =>
        _db.SaveData("INSERT INTO report_page_reports (ReportPageId, ReportId, Position) VALUES (@id, @reportId, @position)",
            reportIds.Select((reportId, position) => new { id, reportId, position }));
}
