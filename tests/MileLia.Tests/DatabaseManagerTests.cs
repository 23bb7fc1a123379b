using MileLia.Database;
using MileLia.Model;
using SQLite;
using Xunit;

namespace MileLia.Tests
{
    public class DatabaseManagerTests
    {
        [Fact]
        public void UserRowsRoundTripAndDelete()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using var conn = new SQLiteConnection(path, true);
            conn.CreateTable<UserDataModel>();
            var db = new DatabaseManager(conn);
            db.InsertUserDataRecord(new UserDataModel { id = 7, email = "a@b.c", password = "pw", Name = "A", Orgid = 3, isLoggedIn = true });
            var users = db.ListUserData();
            Assert.Single(users);
            Assert.Equal("pw", users[0].password);
            db.DeleteUserRecord();
            Assert.Empty(db.ListUserData());
        }
    }
}
