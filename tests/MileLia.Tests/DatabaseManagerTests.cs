using MileLia.Database;
using MileLia.Model;
using SQLite;

namespace MileLia.Tests
{
    // DatabaseManager on a temporary SQLite file, tables created as the app's DatabaseHelper would.
    public class DatabaseManagerTests : IDisposable
    {
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        readonly SQLiteConnection conn;
        readonly DatabaseManager db;

        public DatabaseManagerTests()
        {
            conn = new SQLiteConnection(path, true);
            conn.CreateTable<UserDataModel>();
            conn.CreateTable<AuditLog>();
            conn.CreateTable<ErrorCodes>();
            conn.CreateTable<ToolModelNumber>();
            conn.CreateTable<EORModel>();
            db = new DatabaseManager(conn);
        }

        public void Dispose() { conn.Dispose(); File.Delete(path); }

        [Fact]
        public void UserRowsRoundTripAndDelete()
        {
            db.InsertUserDataRecord(new UserDataModel { id = 7, email = "a@b.c", password = "pw", Name = "A", Orgid = 3, isLoggedIn = true });
            var users = db.ListUserData();
            Assert.Single(users);
            Assert.Equal((7L, "a@b.c", "pw", "A", 3L, true), (users[0].id, users[0].email, users[0].password, users[0].Name, users[0].Orgid, users[0].isLoggedIn));
            db.DeleteUserRecord();
            Assert.Empty(db.ListUserData());
        }

        [Fact]
        public void AuditRecordsListNewestFirstAndLookUpById()
        {
            foreach (var t in new[] { "2024-03-07 10:00", "2024-03-07 12:00", "2024-03-07 11:00" })
                db.InsertAuditRecord(new AuditLog { QxToolId = "78563412", EventName = "Connect " + t, LogDateTime = t, ETSQxFeature = 1 });
            var list = db.ListAuditRecords();
            Assert.Equal(new[] { "2024-03-07 12:00", "2024-03-07 11:00", "2024-03-07 10:00" }, list.Select(a => a.LogDateTime));
            Assert.Equal(2, list[0].RecordId);
            Assert.Equal("Connect 2024-03-07 11:00", db.GetAuditRecord(3).EventName);
            Assert.Null(db.GetAuditRecord(99));
        }

        [Fact]
        public void AuditTrimKeepsTheLatest100()
        {
            for (int i = 0; i < 100; i++) db.InsertAuditRecord(new AuditLog { EventName = "e" + i });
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
            Assert.Throws<SQLiteException>(() => db.InsertErrorCodeRecord(new ErrorCodes { ErrorId = "E01", ErrorDesc = "New" }));
            db.DeleteErrorcodeRecords();
            db.InsertErrorCodeRecord(new ErrorCodes { ErrorId = "E01", ErrorDesc = "New" });
            db.InsertErrorCodeRecord(new ErrorCodes { ErrorId = "E02", ErrorDesc = "Stall" });
            Assert.Equal(new[] { "E01:New", "E02:Stall" }, db.ListErrorCodesRecords().Select(e => e.ErrorId + ":" + e.ErrorDesc).OrderBy(s => s));
        }

        [Fact]
        public void ModelNumbersListAndDelete()
        {
            db.InsertModelNumber(new ToolModelNumber { ModelNumber = "QXXAP1020E01" });
            db.InsertModelNumber(new ToolModelNumber { ModelNumber = "QXNAA2030P01" });
            Assert.Equal(new[] { "QXNAA2030P01", "QXXAP1020E01" }, db.ListModelNumberRecords().Select(m => m.ModelNumber).OrderBy(s => s));
            db.DeleteVirtualModeRecords();
            Assert.Empty(db.ListModelNumberRecords());
        }

        [Fact]
        public void EorRecordsKeepTheShownFieldsAndDelete()
        {
            db.InsertEORDataRecord(new EORModel { EOR_Peak_Torque = 10.25f, EOR_Peak_Angle = 95, EOR_Target = 10f, EOR_Torque_High_Lim = 12f, EOR_Torque_Low_Lim = 8f,
                EOR_Angle_High_Lim = 720, EOR_Angle_Low_Lim = 30, EOR_Strategy = 1, EOR_Step_ID = 2, CL_Gang_Count = 3, CL_Total_GangCount = 5, HighTorque = 0x10, LowAngle = 1 });
            var e = Assert.Single(db.ListEORDataRecords());
            Assert.Equal((10.25f, 95, 10f, 12f, 8f), (e.EOR_Peak_Torque, e.EOR_Peak_Angle, e.EOR_Target, e.EOR_Torque_High_Lim, e.EOR_Torque_Low_Lim));
            Assert.Equal((720u, 30u, 1, 2, 3, 5, 0x10, 1), (e.EOR_Angle_High_Lim, e.EOR_Angle_Low_Lim, e.EOR_Strategy, e.EOR_Step_ID, e.CL_Gang_Count, e.CL_Total_GangCount, e.HighTorque, e.LowAngle));
            db.DeleteEORRecord();
            Assert.Empty(db.ListEORDataRecords());
        }
    }
}
