/*
 * Entity Framework Core context that stores ServerProject rows in a SQLite file. OnConfiguring
 * reads the static DatabasePath each time a context is configured, so changing the path affects
 * only contexts configured after the change.
 */
using System.IO;
using Microsoft.EntityFrameworkCore;
using GsConfigTool.Models;

namespace GsConfigTool.Data;

public class AppDbContext : DbContext
{
    /// <summary>The SQLite file; %APPDATA%\GsConfigTool\projects.db unless set otherwise (tests use a temporary file).</summary>
    public static string DatabasePath { get; set; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GsConfigTool", "projects.db");

    public DbSet<ServerProject> ServerProjects => Set<ServerProject>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // SQLite can create a missing database file but not a missing folder. This call does
        // nothing if the folder already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath)!);
        optionsBuilder.UseSqlite($"Data Source={DatabasePath}");
    }
}
