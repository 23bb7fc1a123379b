/*
 * Forwards each call to a single Database built over the connection passed in. The locking, row
 * copying and exception swallowing of that class therefore apply unchanged. The List methods wrap
 * each result in another new List, so the caller gets a list it can change freely. Two managers
 * over one connection still run their calls one at a time, because Database's lock is static.
 */
using System.Collections.Generic;
using MileLia.Database;
using MileLia.Model;


namespace MileLia.Database
{
    public class DatabaseManager
    {
        /// <summary>
        /// Created once in the constructor and never replaced.
        /// </summary>
        Database db;

        public DatabaseManager(SQLite.SQLiteConnection conn)
        {
            this.db = new Database(conn);
        }

        public AuditLog GetAuditRecord(int recordId)
        {
            return db.GetAuditRecordDetails(recordId);
        }

        public int InsertAuditRecord(AuditLog record)
        {
            return db.InsertAuditRecord(record);
        }

        public int InsertErrorCodeRecord(ErrorCodes record)
        {
            return db.InsertErrorCodesRecord(record);
        }

        public int InsertModelNumber(ToolModelNumber record)
        {
            return db.InsertModelNumber(record);
        }

        public int InsertEORDataRecord(EORModel record)
        {
            return db.InsertEORData(record);
        }

        /**
		 This function deletes all the audit record except the latest 100 records.
		 **/
        public int DeleteAuditRecords()
        {
            // Returns -1 when nothing was deleted or an error was swallowed first; otherwise it
            // returns the last Delete call's row count.
            return db.DeleteAuditRecords();
        }

        public void DeleteVirtualModeRecords()
        {

            db.DeleteVirtualModeRecords();
        }

        public void DeleteErrorcodeRecords()
        {

            db.DeleteErrorCodesRecords();

        }

        public void DeleteEORRecord()
        {
            db.DeleteEORRecords();
        }

        /***
		 * This function returns list of audit records
		 * @return
		 */
        public List<AuditLog> ListAuditRecords()
        {
            // GetAuditRecordsList already returns a fresh list; this copies it once more and keeps
            // the newest-first order.
            return new List<AuditLog>(db.GetAuditRecordsList());
        }

        public List<ErrorCodes> ListErrorCodesRecords()
        {
            return new List<ErrorCodes>(db.GetErrorcodesDetails());
        }

        public List<EORModel> ListEORDataRecords()
        {
            return new List<EORModel>(db.GetEORData());
        }

        public List<UserDataModel> ListUserData()
        {
            return new List<UserDataModel>(db.GetUserData());
        }

        public List<ToolModelNumber> ListModelNumberRecords()
        {
            return new List<ToolModelNumber>(db.GetAllModelNumbers());
        }

        public void DeleteUserRecord()
        {
            db.DeleteUserRecords();
        }

        public int InsertUserDataRecord(UserDataModel record)
        {
            return db.InsertUserData(record);
        }
    }
}
