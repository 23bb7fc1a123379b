/*
 * A SQLite table row holds one audit event: the tool id and serial, device, user, event name, time
 * and two mode fields.
 */
using SQLite;
namespace MileLia.Model
{
    public class AuditLog
    {
		/// <summary>
		/// SQLite assigns RecordId on insert because of the AutoIncrement attribute.
		/// </summary>
		[PrimaryKey, AutoIncrement]

		public int RecordId { get; set; }
  
		public string QxToolId { get; set; }
        
		public string QxToolSerial { get; set; }
        
		public string EventName { get; set; }

		public string DeviceId { get; set; }

		public string UserName { get; set; }

		/// <summary>
		/// LogDateTime is stored as text, so sorting or filtering by it depends on the string
		/// format the writer uses.
		/// </summary>
		public string LogDateTime { get; set; }

        public int ETSQxFeature { get; set; }

		public string ETSModeType { get; set; }

		public override string ToString() 
		{
			return string.Format("[AuditRecord: RecordId={0}, QXToolId={1}, QXToolSerial={2}, EventName ={3}, deviceId ={4}, userName={5}, logDateTime={6}, ETSQxFeature={7}, ETSModeType={8}",
					 RecordId, QxToolId, QxToolSerial, EventName, DeviceId, UserName, LogDateTime, ETSQxFeature, ETSModeType);
		}
	}
}
