using Dapper;
using MySqlConnector;

namespace DataAccess;

/// <summary>
/// Runs SQL with Dapper over MySqlConnector on the connection string "Default".
/// </summary>
public class SqlDataAccess
{
    private readonly string _connectionString;

    public SqlDataAccess(IConfiguration config)
    {
        _connectionString = config.GetConnectionString("Default")!;
    }

    public async Task<List<T>> LoadData<T>(string sql, object? parameters = null)
    {
        using var connection = new MySqlConnection(_connectionString);
        var rows = await connection.QueryAsync<T>(sql, parameters);
        return rows.ToList();
    }

    public async Task<List<object>> LoadData(Type type, string sql, object? parameters = null)
    {
        using var connection = new MySqlConnection(_connectionString);
        var rows = await connection.QueryAsync(type, sql, parameters);
        return rows.ToList();
    }

    /// <summary>
    /// Returns the number of rows that the statement matched.
    /// </summary>
    public async Task<int> SaveData(string sql, object? parameters = null)
    {
        using var connection = new MySqlConnection(_connectionString);
        return await connection.ExecuteAsync(sql, parameters);
    }

    /// <summary>
    /// Runs an INSERT and returns the id that it created.
    /// </summary>
    public async Task<int> InsertData(string sql, object? parameters = null)
    {
        using var connection = new MySqlConnection(_connectionString);
        return await connection.ExecuteScalarAsync<int>(sql + "; SELECT LAST_INSERT_ID();", parameters);
    }
}
