/*
 * A SQLite table maps each error id to its description, keyed on the id.
 */
namespace MileLia.Model
{
    using SQLite;

    public class ErrorCodes
    {
		[PrimaryKey]
		public string ErrorId {
			get;
			set;
		}
		public string ErrorDesc {
			get;
			set;
		}
	}
}
