using System;
using MileLia.Model;
using MileLia.Utilities;

namespace MileLia.BusinessLogic
{
    /// <summary>
    /// Every command starts with the 4-byte ToolId followed by a command byte, and ends with a
    /// one-byte checksum over the payload only. ToolId needs at least 4 bytes.
    /// </summary>
    public class CommandGenerator
    {
        public static byte[] Pack(byte[] ToolId, int PageNumber, int PageCount) 
		{
			int len = 10;
			byte[] commandArr = new byte[len];
			byte[] PageNoBytes = Util.ConvertIntToBytes(PageNumber);
			byte[] pageCountBytes = Util.ConvertIntToBytes(PageCount);


			// The checksum covers just the two low bytes of each value, while the ID and command
			// byte are left out.
			byte[] cksumArr = {PageNoBytes [0], PageNoBytes [1], pageCountBytes [0], pageCountBytes [1]};

			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}
			commandArr[4] = 0x8A;
			commandArr[5] = PageNoBytes [0];
			commandArr[6] = PageNoBytes [1];
			commandArr[7] = pageCountBytes [0];
			commandArr[8] = pageCountBytes [1];
			commandArr[9] = Util.CalculateChecksum8 (cksumArr);

			return commandArr;
		}

		/// <summary>
		/// Build the command to place tool into boot loader software update mode.
		/// </summary>
		/// <returns>The bootloader software update.</returns>
		public static byte[] ExecuteBootLoaderSoftwareUpdate(byte[] ToolId) 
		{
			int defaultValue = 0;
			byte[] commandArr = new byte[9];
			byte[] opCode = {0x25};

			byte[] defaultByte = Util.ConvertIntToBytes (defaultValue);

			// Checksum order is the value bytes first, then the opcode, which differs from the
			// wire order of opcode then value.
			byte[] cksumArr = new byte[opCode.Length + defaultByte.Length];

			System.Array.Copy (defaultByte, 0, cksumArr, 0, defaultByte.Length);
			System.Array.Copy (opCode, 0, cksumArr, defaultByte.Length, opCode.Length);


			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}


			commandArr[4] = 0x87;
			commandArr[5] = opCode [0];
			commandArr[6] = defaultByte [0];
			commandArr[7] = defaultByte [1];
			commandArr[8] = Util.CalculateChecksum8 (cksumArr);


			return commandArr;

		}

		/// <summary>
		/// Build the command to place tool into MCE software update mode.
		/// </summary>
		/// <returns>The MCE software update.</returns>
		public static byte[] ExecuteMCESoftwareUpdate(byte[] ToolId) 
		{
			int defaultValue = 0;
			byte[] commandArr = new byte[9];
			byte[] opCode = {0x8A};

			byte[] defaultByte = Util.ConvertIntToBytes (defaultValue);

			byte[] cksumArr = new byte[opCode.Length + defaultByte.Length];

			System.Array.Copy (defaultByte, 0, cksumArr, 0, defaultByte.Length);
			System.Array.Copy (opCode, 0, cksumArr, defaultByte.Length, opCode.Length);


			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}


			commandArr[4] = 0x87;
			commandArr[5] = opCode [0];
			commandArr[6] = defaultByte [0];
			commandArr[7] = defaultByte [1];
			commandArr[8] = Util.CalculateChecksum8 (cksumArr);


			return commandArr;

		}

		/// <summary>
		/// Build the command that starts MCE flashing mode before the MCE image pages are written:
		/// the MCE software update command (op 0x8A, value 0).
		/// </summary>
		public static byte[] MCEModeWrite(byte[] ToolId)
		{
			return ExecuteMCESoftwareUpdate(ToolId);
		}

		/// <summary>
		/// Build the command that closes the MCE image after its last page: op 0x8A with value 1,
		/// the value a commit sends (as in CommitWirelessParams).
		/// </summary>
		public static byte[] MCEFirmwareCompleteSet(byte[] ToolId)
		{
			byte[] commandArr = ExecuteMCESoftwareUpdate(ToolId);
			commandArr[6] = 0x01;
			commandArr[8] = Util.CalculateChecksum8(new byte[] { commandArr[6], commandArr[7], commandArr[5] });
			return commandArr;
		}

		/// <summary>
		/// Build the command that makes the tool jump to its boot loader once the MCE image is
		/// complete: the boot loader software update command (op 0x25, value 0).
		/// </summary>
		public static byte[] BootLoader(byte[] ToolId)
		{
			return ExecuteBootLoaderSoftwareUpdate(ToolId);
		}

		/// <summary>
		/// Build the command to place tool into display (UI) software update mode.
		/// </summary>
		/// <returns>The display software update.</returns>
		public static byte[] ExecuteDisplaySoftwareUpdate(byte[] ToolId) 
		{
			int defaultValue = 0;
			byte[] commandArr = new byte[9];
			byte[] opCode = {0x8B};

			byte[] defaultByte = Util.ConvertIntToBytes (defaultValue);

			byte[] cksumArr = new byte[opCode.Length + defaultByte.Length];

			System.Array.Copy (defaultByte, 0, cksumArr, 0, defaultByte.Length);
			System.Array.Copy (opCode, 0, cksumArr, defaultByte.Length, opCode.Length);


			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}


			commandArr[4] = 0x87;
			commandArr[5] = opCode [0];
			commandArr[6] = defaultByte [0];
			commandArr[7] = defaultByte [1];
			commandArr[8] = Util.CalculateChecksum8 (cksumArr);


			return commandArr;
		}

		/// <summary>
		/// Build the command to Upload (download from the tool) software.
		/// </summary>
		/// <returns>The software.</returns>
		public static byte[] UploadSoftware(byte[] ToolId, byte[] FirmwareChecksum, int NoOfPages, byte[] ImageId) 
		{
			int commandArrLength = 64;
			byte[] commandArr = new byte[commandArrLength];

			// A reversed copy, so the caller's ImageId is left as it was.
			byte[]  imageID = (byte[])ImageId.Clone();
			Array.Reverse (imageID);

			// Left all zero, so 16 zero bytes are sent in this slot.
			byte[] verificationChecksum = new byte[16];
			// Unwritten bytes 24 to 63 of the payload are padded with 0xFF.
			for (int i = 0; i < commandArrLength; i++) 
			{
				commandArr [i] = 0xFF;
			}
			byte[] NoOfpagesArray = Util.ConvertIntToBytes(NoOfPages);


			int destPos = 0;
			for (int i = 0; i < 4; ++i) 
			{
				commandArr [destPos++] = imageID [i];
			}

			destPos = 4;
			for (int i = 4; i < 20; ++i) 
			{
				commandArr [destPos] = verificationChecksum [i-4];
				++destPos;
			}

			// Page count is written low byte first and only 16 bits go out. For example, 300
			// becomes 0x2C 0x01.
			commandArr [destPos++] = (byte) (NoOfPages & 0xFF);
			commandArr [destPos++] = (byte) (NoOfPages >> 8);
			commandArr [destPos++] = FirmwareChecksum [0];
			commandArr [destPos++] = FirmwareChecksum [1];


			// The payload is sent as a page write to this fixed page number.
			int PAGE_NUMBER_IMAGE_CHECK_SUM_PACKET = 3000;

		return	SetPack (ToolId, PAGE_NUMBER_IMAGE_CHECK_SUM_PACKET, commandArr);

		}

		/// <summary>
		/// Build the command to Get a page from the tool.
		/// Tool Tag Data Structure provides the command for getting a package.
		/// </summary>
		/// <returns>The pack.</returns>
		public static byte[] GetSinglePagePack(byte[] ToolId, int PageNumber) 
		{
			int len = 8;
			byte[] commandArr = new byte[len];
			byte[] pageNoBytes = Util.ConvertIntToBytes(PageNumber);
  

			byte[] cksumArr = {pageNoBytes [0], pageNoBytes [1]};

			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}
			commandArr[4] = 0x85;
			commandArr[5] = pageNoBytes [0];
			commandArr[6] = pageNoBytes [1];
			commandArr[7] = Util.CalculateChecksum8 (cksumArr);

			return commandArr;
		
		}

		
		/// <summary>
		///Build the command to update a page on the tool.
		/// </summary>
		/// <returns>The pack.</returns>
		public static byte[] SetPack(byte[] ToolId, int PageNumber, byte[] Payload) 
		{
			// Layout is 4 ID bytes, command 0x86, 2 page bytes, 64 payload bytes and a checksum,
			// for 72 in total. Payload must have at least 64 bytes, and the checksum covers all of
			// Payload even if it is longer.
			int len = 72;
			byte[] constantPackAsByte = Util.ConvertIntToBytes (PageNumber);

			byte[] cksumArr = new byte[constantPackAsByte.Length + Payload.Length];

			System.Array.Copy (constantPackAsByte, 0, cksumArr, 0, constantPackAsByte.Length);
			System.Array.Copy (Payload, 0, cksumArr, constantPackAsByte.Length, Payload.Length);

			byte[] commandArr = new byte[len];

			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}

			commandArr[4] = 0x86;
			commandArr[5] = constantPackAsByte [0];
			commandArr[6] = constantPackAsByte [1];

			for (int i = 0; i < 64; ++i) 
			{
				commandArr [7 + i] = Payload [i];
			}
			commandArr[71] = Util.CalculateChecksum8 (cksumArr);

			return commandArr;
		}

		/// <summary>
		/// Wraps a page payload in a Command for a sender that frames it with SetPack(ToolId,
		/// PageNumber, Payload) once PageNumber is set. command is the request type (0x86 page
		/// write); the Command carries its reply type, request &amp; 0x7F (0x86 gives SET_PAGE).
		/// </summary>
		public static Command SetPack(byte[] ToolId, uint command, byte[] Payload)
		{
			Command cmd = CommandParser.GenerateCommand((byte)(command & 0x7F));
			cmd.ToolId = ToolId;
			cmd.Payload = Payload;
			return cmd;
		}

		/// <summary>
		/// Build a 64-byte step page: step id at 0, number of steps at 2, strategy at 3 (0 torque,
		/// 1 angle), target float at 15 and the lower limit as a 32-bit value at 31 (the angle low
		/// limit field). Every other byte is 0.
		/// </summary>
		public static byte[] WriteConfigPayload(byte Step, byte NumberOfSteps, byte Strategy, float Target, uint LowerLimit)
		{
			byte[] payload = new byte[64];
			payload[0] = Step;
			payload[2] = NumberOfSteps;
			payload[3] = Strategy;
			System.Array.Copy(BitConverter.GetBytes(Target), 0, payload, 15, 4);
			System.Array.Copy(BitConverter.GetBytes(LowerLimit), 0, payload, 31, 4);
			return payload;
		}

		/// <summary>
		/// Build the command to save into non volatile storage.
		/// </summary>
		/// <returns>The wireless parameters.</returns>
		public static byte[] CommitWirelessParams(byte[] ToolId) 
		{
			// Uses value 1 where the other 0x87 commands send 0.
			int defaultValue = 1;
			byte[] commandArr = new byte[9];
			byte[] opCode = {0x02};

			byte[] defaultByte = Util.ConvertIntToBytes (defaultValue);

			byte[] cksumArr = new byte[opCode.Length + defaultByte.Length];

			System.Array.Copy (defaultByte, 0, cksumArr, 0, defaultByte.Length);
			System.Array.Copy (opCode, 0, cksumArr, defaultByte.Length, opCode.Length);


			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}


			commandArr[4] = 0x87;
			commandArr[5] = opCode [0];
			commandArr[6] = defaultByte [0];
			commandArr[7] = defaultByte [1];
			commandArr[8] = Util.CalculateChecksum8 (cksumArr);


			return commandArr;

		}
	/// <summary>
	/// Set EOR Command
	/// <returns>The Acknowldgement For EOR.</returns>
	/// </summary>
	/// 
	public static byte[] AcknowledgeEOR(byte[] ToolId, byte[] LifeTimeCycleCountBytes)
		{
			byte[] commandArr = new byte[10];
			byte[] opCode = { 0x08 };
			// The checksum is taken over the whole input, but only its first 4 bytes are sent, so
			// a longer input gives a checksum that covers more than was sent.
			byte[] LifeTimeCycleCount = new byte[LifeTimeCycleCountBytes.Length];

			System.Array.Copy(LifeTimeCycleCountBytes, 0, LifeTimeCycleCount, 0, LifeTimeCycleCountBytes.Length);

			for (int i = 0; i < 4; ++i)
			{
				commandArr[i] = ToolId[i];
			}

			commandArr[4] = opCode[0];
			for (int i = 0; i < 4; ++i)
			{
				commandArr[5 + i] = LifeTimeCycleCountBytes[i];
			}


			commandArr[9] = Util.CalculateChecksum8(LifeTimeCycleCount);


			return commandArr;
		}

		/// <summary>
		//	Set Local Date and Time to Tool
		/// </summary>
		/// <returns>The Tool date time.</returns>
		public static byte[] SetDateTimeToTool(byte[] ToolId, byte[] DateTime)
		{
			byte[] commandArr = new byte[14];

			for (int i = 0; i < 4; ++i)
			{
				commandArr[i] = ToolId[i];
			}

			commandArr[4] = 0x91;

			byte[] tempDateTime = new byte[DateTime.Length];

			System.Array.Copy(DateTime, 0, tempDateTime, 0, DateTime.Length);


			// Only 8 date bytes are sent, while the checksum covers the whole input array.
			for (int i = 0; i < 8; ++i)
			{
				commandArr[5 + i] = DateTime[i];
			}

			commandArr[13] = Util.CalculateChecksum8(tempDateTime);

			return commandArr;
		}

		/// <summary>
		/// Build the command to reset the Factory Settings.
		/// </summary>
		/// <returns>The tool fa C1 reset.</returns>
		public static byte[] ToolFAC1Reset(byte[] ToolId) 
		{
			int defaultValue = 0;
			byte[] commandArr = new byte[9];
			byte[] opCode = {0xA6};

			byte[] defaultByte = Util.ConvertIntToBytes (defaultValue);

			byte[] cksumArr = new byte[opCode.Length + defaultByte.Length];

			System.Array.Copy (defaultByte, 0, cksumArr, 0, defaultByte.Length);
			System.Array.Copy (opCode, 0, cksumArr, defaultByte.Length, opCode.Length);


			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}


			commandArr[4] = 0x87;
			commandArr[5] = opCode [0];
			commandArr[6] = defaultByte [0];
			commandArr[7] = defaultByte [1];
			commandArr[8] = Util.CalculateChecksum8 (cksumArr);


			return commandArr;
		}

		/// <summary>
		/// Build the command to reverse (RapidOFF module)
		/// </summary>
		/// <returns>The command.</returns>
		public static byte[] ReverseCommand(byte[] ToolId) 
		{
			int defaultValue = 0;
			byte[] commandArr = new byte[9];
			byte[] opCode = {0x28};

			byte[] defaultByte = Util.ConvertIntToBytes (defaultValue);

			byte[] cksumArr = new byte[opCode.Length + defaultByte.Length];

			System.Array.Copy (defaultByte, 0, cksumArr, 0, defaultByte.Length);
			System.Array.Copy (opCode, 0, cksumArr, defaultByte.Length, opCode.Length);


			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}


			commandArr[4] = 0x87;
			commandArr[5] = opCode [0];
			commandArr[6] = defaultByte [0];
			commandArr[7] = defaultByte [1];
			commandArr[8] = Util.CalculateChecksum8 (cksumArr);


			return commandArr;
		}

		/// <summary>
		/// Setup for wireless communication.
		/// </summary>
		/// <returns>The setup.</returns>
		public static byte[] WirelessSetup(byte[] ToolId) 
		{
			int defaultValue = 0;
			byte[] commandArr = new byte[9];
			byte[] opCode = {0x82};

			byte[] defaultByte = Util.ConvertIntToBytes (defaultValue);

			byte[] cksumArr = new byte[opCode.Length + defaultByte.Length];

			System.Array.Copy (defaultByte, 0, cksumArr, 0, defaultByte.Length);
			System.Array.Copy (opCode, 0, cksumArr, defaultByte.Length, opCode.Length);


			for (int i = 0; i < 4; ++i) 
			{
				commandArr[i] = ToolId [i];
			}


			commandArr[4] = 0x87;
			commandArr[5] = opCode [0];
			commandArr[6] = defaultByte [0];
			commandArr[7] = defaultByte [1];
			commandArr[8] = Util.CalculateChecksum8 (cksumArr);


			return commandArr;
		}
		/// <summary>
		/// Setting the tool to the receongnised active configuration
		/// </summary>
		/// <param name="ToolId">Tool identifier.</param>
		/// <param name="param">Parameter.</param>
		public static byte[] SetActiveConfigToTool(byte[] ToolId, int param)
		{
			// Only the two low bytes of param are sent and included in the checksum.
			int defaultValue = param;
			byte[] commandArr = new byte[9];
			byte[] opCode = { 0x9A };

			byte[] defaultByte = Util.ConvertIntToBytes(defaultValue);

			byte[] cksumArr = new byte[opCode.Length + defaultByte.Length];

			System.Array.Copy(defaultByte, 0, cksumArr, 0, defaultByte.Length);
			System.Array.Copy(opCode, 0, cksumArr, defaultByte.Length, opCode.Length);


			for (int i = 0; i < 4; ++i)
			{
				commandArr[i] = ToolId[i];
			}


			commandArr[4] = 0x87;
			commandArr[5] = opCode[0];
			commandArr[6] = defaultByte[0];
			commandArr[7] = defaultByte[1];
			commandArr[8] = Util.CalculateChecksum8(cksumArr);


			return commandArr;
		}
	}
}
