/*
 * Runs DatabaseManager against a fresh SQLite file, with the AuditLog and ErrorCodes tables
 * created on the connection before the manager is given it. Dispose closes that connection before
 * deleting the file. The tests cover audit ordering and lookup, trimming to the newest 100
 * records, and what happens when an error id is inserted twice.
 */
using MileLia.Database;
using MileLia.Model;
using SQLite;

namespace MileLia.Tests
{
    // DatabaseManager on a temporary SQLite file, tables created as the app's DatabaseHelper would.
    public class DatabaseManagerTests : IDisposable
    {
        /// <summary>
        /// The GUID file name gives each test instance, and so each test, its own empty database.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        readonly SQLiteConnection conn;
        readonly DatabaseManager db;

        public DatabaseManagerTests()
        {
            conn = new SQLiteConnection(path, true);
            conn.CreateTable<AuditLog>();
            conn.CreateTable<ErrorCodes>();
            db = new DatabaseManager(conn);
        }

        public void Dispose() { conn.Dispose(); File.Delete(path); }

        [Fact]
        public void AuditRecordsListNewestFirstAndLookUpById()
        {
            foreach (var t in new[] { "2024-03-07 10:00", "2024-03-07 12:00", "2024-03-07 11:00" })
                db.InsertAuditRecord(new AuditLog { QxToolId = "78563412", EventName = "Connect " + t, LogDateTime = t, ETSQxFeature = 1 });
            var list = db.ListAuditRecords();
            // The list is sorted by LogDateTime, newest first, not by insertion order. RecordId
            // follows insertion, so 12:00, inserted second, has id 2, and id 3 holds 11:00.
            Assert.Equal(new[] { "2024-03-07 12:00", "2024-03-07 11:00", "2024-03-07 10:00" }, list.Select(a => a.LogDateTime));
            Assert.Equal(2, list[0].RecordId);
            Assert.Equal("Connect 2024-03-07 11:00", db.GetAuditRecord(3).EventName);
            Assert.Null(db.GetAuditRecord(99));
        }

        [Fact]
        public void AuditTrimKeepsTheLatest100()
        {
            for (int i = 0; i < 100; i++) db.InsertAuditRecord(new AuditLog { EventName = "e" + i });
            // With exactly 100 records nothing is trimmed and the call returns -1. At 130 records
            // it returns 1 and the oldest 30, ids 1 to 30, are removed.
            Assert.Equal(-1, db.DeleteAuditRecords());
            for (int i = 100; i < 130; i++) db.InsertAuditRecord(new AuditLog { EventName = "e" + i });
            Assert.Equal(1, db.DeleteAuditRecords());
            var ids = db.ListAuditRecords().Select(a => a.RecordId).OrderBy(x => x).ToList();
            Assert.Equal(Enumerable.Range(31, 100), ids);
        }

        [Fact]
        public void ErrorCodesAreNotReplacedOnSameIdSoTheAppEmptiesFirst()
        {
            db.InsertErrorCodeRecord(new ErrorCodes { ErrorId = "E01", ErrorDesc = "Low battery" });
            // A second insert with the same ErrorId throws instead of overwriting, so new codes
            // only go in after DeleteErrorcodeRecords has emptied the table.
            Assert.Throws<SQLiteException>(() => db.InsertErrorCodeRecord(new ErrorCodes { ErrorId = "E01", ErrorDesc = "New" }));
            db.DeleteErrorcodeRecords();
            db.InsertErrorCodeRecord(new ErrorCodes { ErrorId = "E01", ErrorDesc = "New" });
            db.InsertErrorCodeRecord(new ErrorCodes { ErrorId = "E02", ErrorDesc = "Stall" });
            Assert.Equal(new[] { "E01:New", "E02:Stall" }, db.ListErrorCodesRecords().Select(e => e.ErrorId + ":" + e.ErrorDesc).OrderBy(s => s));
        }
    }
}
