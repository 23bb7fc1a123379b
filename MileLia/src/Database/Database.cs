/*
 * Wraps one SQLite connection and offers insert, list and delete operations for audit logs, tool
 * model numbers, error codes, EORModel rows and user data. Each method that touches the connection
 * takes a static lock shared by all instances. Calls from several threads or several Database
 * objects therefore run one at a time. List methods copy each row into a new model object and
 * return a fresh list. Bulk deletes read every row and then delete rows one by one by key,
 * swallowing any exception, so a failure can leave a table partly cleared. DeleteAuditRecords
 * keeps only the 100 rows with the highest recordId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLia.Model;
using SQLite;

namespace MileLia.Database
{
    public class Database
    {
        /// <summary>
        /// Set by the constructor and used by every query; nothing in this class opens or closes
        /// it.
        /// </summary>
        public SQLite.SQLiteConnection connection;

        // this lock helps keep things thread-safe
        static object locker = new object();

        /// <summary>
        /// Only stores the given connection and creates no tables, so the tables queried below must
        /// already exist when those methods run.
        /// </summary>
        public Database(SQLiteConnection conn)
        {
            try
            {
                connection = conn;
            }
            catch (SQLiteException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }

        public AuditLog GetAuditRecordDetails(int recordId)
        {
            lock (locker)
            {
                var records = connection.Query<AuditLog>("select * from AuditLog where recordId = ?", recordId);
                // Returns the first row whose RecordId equals recordId, or the type's default when
                // no row matches.
                return connection.Table<AuditLog>().FirstOrDefault(x => x.RecordId == recordId);
            }
        }

        public int InsertModelNumber(ToolModelNumber record)
        {
            lock (locker)
            {
                // sqlite-net's Insert returns the number of rows added; the other Insert wrappers
                // pass that count back the same way.
                return connection.Insert(record);
            }
        }

        public int DeleteAuditRecords()
        {
            // Stays -1 when the table holds 100 rows or fewer, or when an exception is swallowed
            // before any delete; otherwise it ends as the result of the last Delete call.
            int result = -1;
            int NumberOfLatestRemainingAuditRecords = 100;

            try
            {
                lock (locker)
                {
                    int numberOfRecordsToBeDeleted = 0;

                    int auditRecordsCount = connection.ExecuteScalar<int>("SELECT Count(*) FROM AuditLog");
                    if (auditRecordsCount > NumberOfLatestRemainingAuditRecords)
                    {
                        // Example: 130 rows give 30 to delete, and the query below fetches the 30
                        // lowest recordIds, leaving the 100 highest in place.
                        numberOfRecordsToBeDeleted = auditRecordsCount - NumberOfLatestRemainingAuditRecords;
                        // Ascending recordId order with the computed LIMIT selects exactly the
                        // rows to remove.
                        var allRecords = connection.Query<AuditLog>("select * from AuditLog ORDER BY recordId ASC LIMIT " + numberOfRecordsToBeDeleted, new object[] { });
                        if (allRecords != null)
                        {
                            foreach (var rec in allRecords)
                            {
                                // Deletes by primary key, one statement per row, all inside the
                                // same lock so no insert can interleave.
                                result = connection.Delete<AuditLog>(rec.RecordId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }


            return result;
        }

        public List<ToolModelNumber> GetAllModelNumbers()
        {
            List<ToolModelNumber> modelNumbersList = new List<ToolModelNumber>();
            lock (locker)
            {

                // Only ModelNumber is copied into the returned objects, so their Id keeps its
                // default value.
                var records = connection.Query<ToolModelNumber>("select * from ToolModelNumber", new object[] { });
                foreach (ToolModelNumber record in records)
                {
                    ToolModelNumber rec = new ToolModelNumber();
                    rec.ModelNumber = record.ModelNumber;
                    modelNumbersList.Add(rec);
                }
                return modelNumbersList;
            }
        }

        public void DeleteVirtualModeRecords()
        {
            try
            {
                lock (locker)
                {

                    // Reads every ToolModelNumber row and deletes each by its Id. A failure midway
                    // is swallowed, and rows deleted before it stay deleted.
                    var allRecords = connection.Query<ToolModelNumber>("select * from ToolModelNumber", new object[] { });
                    if (allRecords != null && allRecords.Count > 0)
                    {
                        foreach (var rec in allRecords)
                        {
                            connection.Delete<ToolModelNumber>(rec.Id);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }


        public void DeleteErrorCodesRecords()
        {
            try
            {
                lock (locker)
                {

                    // Same read-then-delete pattern as above, keyed by ErrorId.
                    var allRecords = connection.Query<ErrorCodes>("select * from ErrorCodes", new object[] { });
                    if (allRecords != null && allRecords.Count > 0)
                    {
                        foreach (var rec in allRecords)
                        {
                            connection.Delete<ErrorCodes>(rec.ErrorId);
                        }
                    }
                }
            }
            catch (Exception ex) { }

        }

        public void DeleteEORRecords()
        {
            try
            {
                lock (locker)
                {

                    // Same read-then-delete pattern, keyed by RecordId.
                    var allRecords = connection.Query<EORModel>("select * from EORModel", new object[] { });
                    if (allRecords != null && allRecords.Count > 0)
                    {
                        foreach (var rec in allRecords)
                        {
                            connection.Delete<EORModel>(rec.RecordId);
                        }
                    }
                }
            }
            catch (Exception ex) { }

        }


        public int InsertAuditRecord(AuditLog record)
        {
            lock (locker)
            {
                return connection.Insert(record);
            }
        }

        public int InsertErrorCodesRecord(ErrorCodes record)
        {
            lock (locker)
            {
                return connection.Insert(record);
            }
        }

        //function to insert EOR records

        public int InsertEORData(EORModel record)
        {
            lock (locker)
            {
                return connection.Insert(record);
            }
        }


        public IEnumerable<AuditLog> GetAuditRecordsList()
        {
            List<AuditLog> record = new List<AuditLog>();
            lock (locker)
            {

                // Newest logDateTime first; nine fields are copied into a fresh AuditLog for each
                // row.
                var records = connection.Query<AuditLog>("select * from AuditLog ORDER BY logDateTime DESC", new object[] { });
                foreach (AuditLog rec in records)
                {
                    AuditLog auditRecord = new AuditLog();
                    auditRecord.RecordId = rec.RecordId;
                    auditRecord.QxToolId = rec.QxToolId;
                    auditRecord.QxToolSerial = rec.QxToolSerial;
                    auditRecord.EventName = rec.EventName;
                    auditRecord.DeviceId = rec.DeviceId;
                    auditRecord.UserName = rec.UserName;
                    auditRecord.LogDateTime = rec.LogDateTime;
                    auditRecord.ETSQxFeature = rec.ETSQxFeature;
                    auditRecord.ETSModeType = rec.ETSModeType;
                    record.Add(auditRecord);
                }
                return record.ToList();
            }
        }



        public List<ErrorCodes> GetErrorcodesDetails()
        {
            List<ErrorCodes> errorCodesList = new List<ErrorCodes>();
            lock (locker)
            {

                // Copies only ErrorId and ErrorDesc. With no ORDER BY, rows come back in whatever
                // order SQLite returns them.
                var records = connection.Query<ErrorCodes>("select * from ErrorCodes", new object[] { });
                foreach (ErrorCodes record in records)
                {
                    ErrorCodes rec = new ErrorCodes();
                    rec.ErrorId = record.ErrorId;
                    rec.ErrorDesc = record.ErrorDesc;
                    errorCodesList.Add(rec);
                }
                return errorCodesList;
            }
        }

        public List<EORModel> GetEORData()
        {
            List<EORModel> EORModelFile = new List<EORModel>();
            lock (locker)
            {
                // No ORDER BY is given, so row order is not fixed. The loop copies each listed
                // field into a new EORModel, and any field not listed keeps its default.
                var records = connection.Query<EORModel>("select * from EORModel", new object[] { });
                foreach (EORModel record in records)
                {
                    EORModel model = new EORModel();
                    model.EOR_Angle_High_Lim = record.EOR_Angle_High_Lim;
                    model.EOR_Angle_Low_Lim = record.EOR_Angle_Low_Lim;
                    model.EOR_Torque_High_Lim = record.EOR_Torque_High_Lim;
                    model.EOR_Torque_Low_Lim = record.EOR_Torque_Low_Lim;
                    model.EOR_Peak_Torque = record.EOR_Peak_Torque;
                    model.EOR_Peak_Angle = record.EOR_Peak_Angle;
                    model.CL_Total_GangCount = record.CL_Total_GangCount;
                    model.CL_Gang_Count = record.CL_Gang_Count;
                    model.EOR_Strategy = record.EOR_Strategy;
                    model.EOR_Step_ID = record.EOR_Step_ID;
                    model.EOR_Target = record.EOR_Target;
                    model.Battery = record.Battery;
                    model.InvalidHallState = record.InvalidHallState;
                    model.I2T = record.I2T;
                    model.MotorStall = record.MotorStall;
                    model.HighCurrentFailure = record.HighCurrentFailure;
                    model.HigTemperatureFailure = record.HigTemperatureFailure;
                    model.CurrentOffsetFailure = record.CurrentOffsetFailure;
                    model.ShuntCalibrationFailure = record.ShuntCalibrationFailure;
                    model.TorqueOffsetFailure = record.TorqueOffsetFailure;
                    model.TransducerFailure = record.TransducerFailure;
                    model.StepTimeout = record.StepTimeout;
                    model.ConfigurationDownloadTimeout = record.ConfigurationDownloadTimeout;
                    model.HighTorque = record.HighTorque;
                    model.HighAngle = record.HighAngle;
                    model.CurrentPlausibilityHigh = record.CurrentPlausibilityHigh;
                    model.LowTorque = record.LowTorque;
                    model.LowAngle = record.LowAngle;
                    model.CurrentPlausibilityLowFailure = record.CurrentPlausibilityLowFailure;
                    model.EarlyTriggerRelease = record.EarlyTriggerRelease;
                    model.watchdog = record.watchdog;
                    model.BrakeTimeout = record.BrakeTimeout;
                    model.FailuretoSendEOR = record.FailuretoSendEOR;
                    model.StateMachineReset = record.StateMachineReset;
                    model.InvalidConfiguration = record.InvalidConfiguration;
                    model.StepIncomplete = record.StepIncomplete;
                    model.TareCompensationFault = record.TareCompensationFault;
                    model.Spare = record.Spare;
                    model.BatteryFault = record.BatteryFault;
                    model.LowBusVoltage = record.LowBusVoltage;
                    model.CriticalLowBatteryFault = record.CriticalLowBatteryFault;
                    model.ToolShuttingDown = record.ToolShuttingDown;
                    model.Wakeup = record.Wakeup;                   
                    EORModelFile.Add(model);
                }
                return EORModelFile;
            }
        }

        public List<UserDataModel> GetUserData()
        {
            List<UserDataModel> userData = new List<UserDataModel>();
            lock (locker)
            {

                // Copies id, Name, email, password, isLoggedIn and Orgid into a new UserDataModel
                // for each row.
                var records = connection.Query<UserDataModel>("select * from UserDataModel", new object[] { });
                foreach (UserDataModel record in records)
                {
                    UserDataModel model = new UserDataModel();
                    model.email = record.email;
                    model.id = record.id;
                    model.isLoggedIn = record.isLoggedIn;
                    model.password = record.password;
                    model.Name = record.Name;
                    model.Orgid = record.Orgid;
                    userData.Add(model);
                }
                return userData;
            }
        }


        public void DeleteUserRecords()
        {
            try
            {
                lock (locker)
                {

                    // Same read-then-delete pattern, keyed by id; exceptions are swallowed as in
                    // the other bulk deletes.
                    var allRecords = connection.Query<UserDataModel>("select * from UserDataModel", new object[] { });
                    if (allRecords != null && allRecords.Count > 0)
                    {
                        foreach (var rec in allRecords)
                        {
                            connection.Delete<UserDataModel>(rec.id);
                        }
                    }
                }
            }
            catch (Exception ex) { }

        }

        public int InsertUserData(UserDataModel record)
        {
            lock (locker)
            {
                return connection.Insert(record);
            }
        }
    }
}
