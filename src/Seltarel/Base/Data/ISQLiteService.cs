using SQLite;

namespace Seltarel.Base.Data
{
    public interface ISQLiteService
    {
        SQLiteAsyncConnection GetConnection();
    }
}
