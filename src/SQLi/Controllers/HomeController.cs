/*
 * Serves the site's pages: Index finds rows in a SQLite Users table whose Username equals the
 * query value and passes them to its view wrapped in a ResultReturnValues. Privacy and Error
 * render their views directly. Each Index call opens and disposes its own connection, built from
 * the DefaultConnection string in the injected configuration.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using SQLi.Models;

namespace SQLi.Controllers
{
    public class HomeController : Controller
    {
        private readonly IConfiguration _configuration;

        public HomeController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public IActionResult Index(string searchvalue)
        {
            List<ReturnValues> results = new List<ReturnValues>();

            using (SqliteConnection connection = new SqliteConnection(_configuration.GetConnectionString("DefaultConnection")))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = "select Id, Name, Family, Username, Password from Users where Username = @searchvalue";
                // A null searchvalue is sent as DBNull, and an equality test against NULL never
                // matches, so a missing search gives an empty list rather than an error.
                command.Parameters.AddWithValue("@searchvalue", (object?)searchvalue ?? DBNull.Value);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A NULL column comes back as DBNull, whose ToString yields an empty
                        // string.
                        results.Add(new ReturnValues()
                        {
                            Id = reader["Id"].ToString(),
                            Name = reader["Name"].ToString(),
                            Family = reader["Family"].ToString(),
                            Username = reader["Username"].ToString(),
                            Password = reader["Password"].ToString()
                        });
                    }
                }
            }

            return View(new ResultReturnValues() { resultReturnValues = results });
        }

        public IActionResult Privacy()
        {
            return View();
        }

        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Prefers the current Activity's id when tracing is active, otherwise the request's
            // trace identifier.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
