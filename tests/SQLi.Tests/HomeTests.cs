/*
 * Integration tests that start the site in memory against a temporary SQLite file, write rows to
 * it through a separate connection, and check the HTML that comes back. Each test overrides
 * DefaultConnection in its own factory. The site's startup creates the Users table, so Execute and
 * AddUser only work after CreateClient has started the host.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;

namespace SQLi.Tests
{
    // Each test runs the program as Program.cs joins it, on a database file of its own.
    public class HomeTests : IDisposable
    {
        /// <summary>
        /// Path.GetTempFileName creates a zero-byte file, which SQLite opens as an empty database.
        /// </summary>
        private readonly string _database = Path.GetTempFileName();
        private readonly WebApplicationFactory<Program> _factory;

        public HomeTests()
        {
            // UseSetting replaces the connection string that Program.cs reads, so startup creates
            // the table in this temp file.
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
                builder.UseSetting("ConnectionStrings:DefaultConnection", "Data Source=" + _database));
        }

        public void Dispose()
        {
            _factory.Dispose();
            File.Delete(_database);
        }

        /// <summary>
        /// Opens its own connection to the same file the host uses, so rows written here are
        /// visible to the next request. Values are bound as named parameters.
        /// </summary>
        private void Execute(string sql, params (string Name, string Value)[] parameters)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + _database))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                foreach ((string name, string value) in parameters)
                {
                    command.Parameters.AddWithValue(name, value);
                }
                command.ExecuteNonQuery();
            }
        }

        private void AddUser(string name, string family, string username, string password)
        {
            Execute("insert into Users (Name, Family, Username, Password) values (@name, @family, @username, @password)",
                ("@name", name), ("@family", family), ("@username", username), ("@password", password));
        }

        [Fact]
        public async Task HomePageShowsTheUsersTableWithNoRows()
        {
            HttpClient client = _factory.CreateClient();
            // A row exists, yet with no search value the page must show the header and no data
            // cells.
            AddUser("Ali", "Rezaei", "ali", "secret1");
            HttpResponseMessage response = await client.GetAsync("/");

            Assert.Equal(200, (int)response.StatusCode);
            string page = await response.Content.ReadAsStringAsync();
            Assert.Contains("<th>username</th>", page);
            Assert.DoesNotContain("<td>", page);
        }

        [Fact]
        public async Task SearchShowsOnlyTheUserWithThatUsername()
        {
            HttpClient client = _factory.CreateClient();
            AddUser("Ali", "Rezaei", "ali", "secret1");
            AddUser("Sara", "Ahmadi", "sara", "secret2");

            string page = await client.GetStringAsync("/?searchvalue=sara");
            // Sara was inserted second into a fresh table, so her integer primary key is 2. The
            // cells follow the column order Id, Name, Family, Username, Password.
            Assert.Matches(@"<td>2</td>\s*<td>Sara</td>\s*<td>Ahmadi</td>\s*<td>sara</td>\s*<td>secret2</td>", page);
            Assert.DoesNotContain("Ali", page);

            // A value containing quotes and an or clause must match no row, meaning the search
            // compares it as a literal username.
            page = await client.GetStringAsync("/?searchvalue=" + Uri.EscapeDataString("x' or '1'='1"));
            Assert.DoesNotContain("<td>", page);
        }

        [Fact]
        public async Task PrivacyLinkOpensThePrivacyPage()
        {
            HttpClient client = _factory.CreateClient();
            string home = await client.GetStringAsync("/");
            // Reads the Privacy link's href from the rendered page instead of hard-coding the
            // route.
            string link = Regex.Match(home, "href=\"([^\"]+)\">Privacy</a>").Groups[1].Value;

            Assert.Contains("<h1>Privacy Policy</h1>", await client.GetStringAsync(link));
        }

        [Fact]
        public async Task UnhandledErrorOutsideDevelopmentShowsTheErrorPage()
        {
            // Production turns on the exception handler. Dropping the table makes the search fail,
            // which must produce status 500 and the Error page showing a request id.
            HttpClient client = _factory.WithWebHostBuilder(builder => builder.UseEnvironment("Production")).CreateClient();
            Execute("drop table Users");

            HttpResponseMessage response = await client.GetAsync("/?searchvalue=ali");

            Assert.Equal(500, (int)response.StatusCode);
            Assert.Matches(@"Request ID:</strong> <code>\S+</code>", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task EveryStylesheetAndScriptOfTheLayoutIsServed()
        {
            HttpClient client = _factory.WithWebHostBuilder(builder => builder.UseEnvironment("Production")).CreateClient();
            MatchCollection assets = Regex.Matches(await client.GetStringAsync("/"), "(?:<link rel=\"stylesheet\" href|<script src)=\"([^\"]+)\"");

            // The layout must reference exactly six stylesheets and scripts, and each must return
            // a success status.
            Assert.Equal(6, assets.Count);
            foreach (Match asset in assets)
            {
                HttpResponseMessage response = await client.GetAsync(asset.Groups[1].Value);
                Assert.True(response.IsSuccessStatusCode, asset.Groups[1].Value);
            }
        }
    }
}
