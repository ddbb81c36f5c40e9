using System;
using System.IO;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(Seltarel.Base.Data.SQLiteService))]

namespace Seltarel.Base.Data
{
    /// <summary>
    /// Opens the app's SQLite store in the local application data folder.
    /// </summary>
    public class SQLiteService : ISQLiteService
    {
        const string DatabaseName = "App12.db3";

        public SQLiteAsyncConnection GetConnection()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            Directory.CreateDirectory(folder);
            return new SQLiteAsyncConnection(Path.Combine(folder, DatabaseName));
        }
    }
}
