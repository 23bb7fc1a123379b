namespace MileLia.Model
{
    using static MileLia.BusinessLogic.CommandParser;
    /// <summary>
    /// A single tool command or response: command id, target tool, page and raw payload bytes.
    /// </summary>
    public class Command
    {
		public Command()
		{
		}
		public Commands CommandId
		{
			get;
			set;
		}

		public byte[] ToolId
		{
			get;
			set;
		}

		public int PageNumber
		{
			get;
			set;
		}

		/// <summary>
		/// Filled in from the tool's reply; meaningless on an outgoing command.
		/// </summary>
		public int CommandResponseCode
		{
			get;
			set;
		}

		public byte[] Payload
		{
			get;
			set;
		}

		/// <summary>
		/// Milliseconds the sender waits before writing this command.
		/// </summary>
		public int CommunicationDelay
		{
			get;
			set;
		}
	}
}
