/*
 * Builds an MVC site backed by a SQLite Users table. It creates that table before serving any
 * request, then adds the error page outside development, static files and the default controller
 * route.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
builder.WebHost.UseStaticWebAssets();

var app = builder.Build();

// This runs once at startup, before app.Run. The "if not exists" clause keeps an existing table
// and its rows.
using (SqliteConnection connection = new SqliteConnection(app.Configuration.GetConnectionString("DefaultConnection")))
{
    connection.Open();
    SqliteCommand command = connection.CreateCommand();
    command.CommandText = "create table if not exists Users (Id integer primary key, Name text, Family text, Username text, Password text)";
    command.ExecuteNonQuery();
}

if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/Home/Error");
}

app.UseStaticFiles();
// Serves node_modules under /lib, so /lib/x maps to node_modules/x.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.UseRouting();
app.MapControllerRoute(name: "default", pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();
