using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;

namespace HfmAnalyticsDotNet.NextCloud;

/// <summary>
/// Speaks WebDAV to the Nextcloud folder at NextCloud:Url as NextCloud:User. Paths are relative to
/// that folder, their segments URL-escaped.
/// </summary>
public class NcConnector
{
    private static readonly XNamespace Dav = "DAV:";
    private readonly HttpClient _client;

    public NcConnector(IConfiguration config)
    {
        _client = new HttpClient { BaseAddress = new Uri(config["NextCloud:Url"]!) };
        var credentials = Encoding.UTF8.GetBytes($"{config["NextCloud:User"]}:{config["NextCloud:Password"]}");
        _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(credentials));
    }

    /// <summary>
    /// Creates the folder unless it exists.
    /// </summary>
    public async Task CreateFolder(string path)
    {
        var response = await _client.SendAsync(new HttpRequestMessage(new HttpMethod("MKCOL"), path));
        if (response.StatusCode != HttpStatusCode.MethodNotAllowed)
            response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// The names of the files in the folder, without its sub folders.
    /// </summary>
    public async Task<List<string>> GetFileNames(string folder)
    {
        var request = new HttpRequestMessage(new HttpMethod("PROPFIND"), folder);
        request.Headers.Add("Depth", "1");
        var response = await _client.SendAsync(request);
        response.EnsureSuccessStatusCode();
        var xml = XDocument.Parse(await response.Content.ReadAsStringAsync());
        return xml.Descendants(Dav + "response")
            .Where(entry => !entry.Descendants(Dav + "collection").Any())
            .Select(entry => Uri.UnescapeDataString(entry.Element(Dav + "href")!.Value.Split('/').Last()))
            .ToList();
    }

    public Task<string> GetFileContent(string path) => _client.GetStringAsync(path);

    /// <summary>
    /// Moves the file, replacing a file of that name at the target.
    /// </summary>
    public async Task MoveFile(string path, string targetPath)
    {
        var request = new HttpRequestMessage(new HttpMethod("MOVE"), path);
        request.Headers.Add("Destination", new Uri(_client.BaseAddress!, targetPath).AbsoluteUri);
        request.Headers.Add("Overwrite", "T");
        (await _client.SendAsync(request)).EnsureSuccessStatusCode();
    }
}
