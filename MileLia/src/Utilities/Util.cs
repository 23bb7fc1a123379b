using System.Text;
using System;
using System.Linq;

namespace MileLia.Utilities
{
    /// <summary>
    /// QX Programmer utility tools.
    /// </summary>
    public static class Util
    {
        public enum TorqueUnits
        {
            Nm,
            Inlbs,
            Ftlbs,
            dNm
        }

        public enum TighteningModes
        {
            Angle,
            Torque,
            PrevailingTorque
        }

        public enum ConfigPageStrategy
        {
            Torque,
            Angle
        }

        /// <summary>
        /// Tightening mode byte of a cycle log (byte 55). 0 is the mode whose target is a torque
        /// (CurrentTighteningMode shows it as Torque), so its target is converted like the limits.
        /// </summary>
        public enum Tightening_Mode
        {
            TimeMode
        }

        public static int ConvertBytesToInt(this byte[] page)
        {
            // Reads only the first two bytes, in the machine's byte order, as a signed 16-bit
            // value. 0xFFFF gives -1, not 65535.
            return BitConverter.ToInt16(page, 0);
        }

        public static string GetCustomStringFromBytes(byte[] bytes)
        {
            byte[] myBytes = new System.Byte[4] {bytes[3], bytes[2], bytes[1], bytes[0]};
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < myBytes.Length; i++)
            {
                s.Append(myBytes[i]);
                s.Append(".");
            }
            // Drops the trailing dot that the loop appends.
            return s.ToString().Substring(0, s.ToString().Length - 1);
            
        }

        public static uint BytesToUInt(byte[] bytes)
        {
            // Little-endian: bytes[0] is the least significant. At least 4 bytes are needed.
            return ((uint)bytes[3]) << 24 | ((uint)bytes[2]) << 16 | ((uint)bytes[1]) << 8 | (uint)bytes[0];
        }

        public static double GetSeconds(double value)
        {
            var newValue = value;
            // Values of 1000 and above are taken as milliseconds and scaled down. Smaller values
            // pass through unchanged, so 999 stays 999 and 1000 becomes 1.
            if (newValue >= 1000)
            {
                newValue *= 0.001;
            }
            return newValue;
        }

        public static byte[] ConvertUintToBytes(uint number)
        {
            // The most significant byte goes first (big-endian). This is the opposite of
            // BytesToUInt, which reads index 0 as least significant. A round trip through the two
            // methods reverses the byte order.
            byte byte4 = (byte)(number & 0xFF);
            byte byte3 = (byte)((number >> 8) & 0xFF);
            byte byte2 = (byte)((number >> 16) & 0xFF);
            byte byte1 = (byte)((number >> 24) & 0xFF);

            return new byte[4] { byte1, byte2, byte3, byte4};
        }
        public static double MillisecondsToSeconds(double value)
        {
            return value * 0.001;
        }

        public static int CombineConvertBytesToInt(byte lowByte, byte highByte)
        {
            // The first argument goes in the low byte on little-endian machines.
            // Example: (0x34, 0x12) gives 0x1234.
            return BitConverter.ToUInt16(new byte[] { lowByte, highByte }, 0);
        }

        public static byte[] ConvertIntToBytes(int number)
        {
            byte byte2 = (byte)(number & 0xFF);
            byte byte1 = (byte)((number >> 8) & 0xFF);

            // Low byte first, matching CombineConvertBytesToInt. Bits above 16 are dropped.
            return new byte[2] { byte2, byte1 };
        }

        /// <summary>
        /// Computes the checksum of given bytes
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte CalculateChecksum8(byte[] bytes)
        {
            // The byte sum wraps mod 256. Negating it, by inverting and adding 1, makes the data
            // plus checksum sum to zero mod 256. Example: sum 0x10 gives 0xF0.
            byte result = 0;
            for (int i = 0; i < bytes.Length; i++)
                result += bytes[i];

            //invert
            result = (byte)~result;

            //add 1
            result += 1;

            return result;
        }

        public static ushort CalculateFirmwareChecksum(byte[] bytes)
        {
            // A plain additive sum that wraps mod 65536. Unlike CalculateChecksum8, it is not
            // negated.
            ushort result = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                result += bytes[i];
            }

            return result;
        }

        /// <summary>
        /// Checksum of an MCE image as MCEFileDownload.GetImageChecksum computes it: the sum of the
        /// big-endian 16-bit words, wrapping mod 65536. Example: 12 34 00 01 gives 0x1235.
        /// </summary>
        public static int CalculateChecksum(byte[] bytes)
        {
            ushort result = 0;
            for (int i = 0; i + 1 < bytes.Length; i += 2)
            {
                result += (ushort)(bytes[i] << 8 | bytes[i + 1]);
            }
            return result;
        }

        /// <summary>
        /// Copies length bytes from offset; the range must lie inside source.
        /// </summary>
        public static byte[] SliceMyByteArray(byte[] source, int offset, int length)
        {
            byte[] slice = new byte[length];
            Array.Copy(source, offset, slice, 0, length);
            return slice;
        }

        /// <summary>
        /// Splits data into rows of size bytes; the last row is shorter when size does not divide
        /// the length.
        /// </summary>
        public static byte[][] BytesToByteArray(byte[] data, int size)
        {
            return data.Chunk(size).ToArray();
        }

        /// <summary>
        /// Encodes an MCE image page for the tool: each 16-bit word goes back to the byte order of
        /// the .out file, low byte first (MCEFileDownload swapped it to high byte first for its
        /// checksum). Example: 12 34 becomes 34 12.
        /// </summary>
        public static byte[] ConvertToEncodedData(byte[] page)
        {
            byte[] encoded = new byte[page.Length];
            for (int i = 0; i + 1 < page.Length; i += 2)
            {
                encoded[i] = page[i + 1];
                encoded[i + 1] = page[i];
            }
            return encoded;
        }

        /// <summary>
        /// Converts bytes to hex string.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            string res = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                res += bytes[i].ToString("X2");
            }
            return res;
        }

        /// <summary>
        /// Converts string to byte array.
        /// </summary>
        /// <returns></returns>
        /// <param name="hex"></param>
        public static byte[] StringToByteArray(this string hex)
        {
            // Takes every second index. An odd-length string throws in Substring on the last pair.
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
        /// <summary>
        /// Converts binary to hex string.
        /// </summary>
        /// <returns></returns>
        /// <param name="data"></param>
        public static string BinaryStringToHex(string data)
        {
            // Throws on characters other than 0 and 1. Output has no leading zeros, so "00001111"
            // gives "F".
            return Convert.ToInt32(data, 2).ToString("X");
        }

        /// <summary>
        /// Converts bytearray to float.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static float ByteArrayToFloat(this byte[] bytes)
        {
            // On big-endian machines the bytes are reversed, so the input is always treated as
            // little-endian.
            return BitConverter.ToSingle(BitConverter.IsLittleEndian ? bytes : bytes.Reverse().ToArray(), 0);
        }

        /// <summary>
        /// Converts hex to ascii string.
        /// </summary>
        /// <returns></returns>
        /// <param name="hex"></param>
        public static string HEX2ASCII(string hex)
        {
            string ascii = string.Empty;
            for (int i = 0; i < hex.Length; i += 2)
            {
                // Each pair is taken as one code unit, so multi-byte UTF-8 from ASCIITOHex does
                // not round-trip.
                char character = (char)Convert.ToInt32(hex.Substring(i, 2), 16);
                ascii = ascii + character.ToString();
            }

            return ascii;

        }

        /// <summary>
        /// Converts byte to binary string.
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static string Byte2Binary(byte hex)
        {
            return Convert.ToString(hex, 2).PadLeft(8, '0');
        }

        /// <summary>
        /// Converts ascii to hex string
        /// </summary>
        /// <returns></returns>
        /// <param name="ascii"></param>
        public static string ASCIITOHex(string ascii)
        {
            StringBuilder sb = new StringBuilder();
            
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(ascii);
            foreach (byte b in inputBytes)
            {
                sb.Append(string.Format("{0:x2}", b));
            }
            return sb.ToString();
        }

        public static DateTime ByteArrayToDateTime(byte[] bytes)
        {
            // Layout is year low byte, year high byte, hour, minute, second, day, month, then one
            // more byte. The year is little-endian, so bytes E8 07 give 2024. The eighth byte is
            // read but has no effect on the result. Fields out of range make the DateTime
            // constructor throw ArgumentOutOfRangeException.
            int year = ((bytes[1] << 8) | bytes[0]);
            int hour = ((bytes[2]));
            int min = (Convert.ToInt32(bytes[3]));
            int sec = (Convert.ToInt32(bytes[4]));
            int day = (bytes[5]);
            int month = (Convert.ToInt32(bytes[6]));
            int daySaving = (Convert.ToInt32(bytes[7]));
            DateTime dateTime = new DateTime(year, month, day, hour, min, sec);
            return dateTime;
        }

        /// <summary>
        /// Converts date and time to byte array.
        /// </summary>
        /// <returns></returns>
        /// <param name="CurrentDateTime"></param>
        public static byte[] DateTimeToByteArray(DateTime CurrentDateTime)
        {
            int year = CurrentDateTime.Year;
            int hour = CurrentDateTime.Hour;
            int min = CurrentDateTime.Minute;
            int sec = CurrentDateTime.Second;
            int day = CurrentDateTime.Day;
            int month = CurrentDateTime.Month;
            // The low year byte goes first so that ByteArrayToDateTime reads the year back.
            // Example: 2024 gives E8 then 07.
            byte byte2 = (byte)year;
            byte byte1 = (byte)(year >> 8);
            byte byte3 = (byte)hour;
            byte byte4 = (byte)min;
            byte byte5 = (byte)sec;
            byte byte6 = (byte)day;
            byte byte7 = (byte)month;
            // The eighth byte is always 0xFF. ByteArrayToDateTime reads it and then ignores it.
            byte byte8 = (byte)(0xFF);

            return new byte[8] { byte2, byte1, byte3, byte4, byte5, byte6, byte7, byte8 };
        }

        /// <summary>
        /// UI utility to convert value to percentage.
        /// </summary>
        /// <param name="actual"></param>
        /// <returns></returns>
        public static int ValueInPercent(float actual)
        {
            double maxSpeed = 1;
            // maxSpeed is 1, so actual is taken as a 0..1 fraction. Example: 0.456 gives 46.
            int percentage = (int)Math.Round((100f) * actual / maxSpeed);
            return percentage;

        }

        public static int SpeedValInPercent(int speed, uint maxMotorspeed)
        {
            // Truncates toward zero, so 2999 of 3000 gives 99, not 100. A zero maxMotorspeed gives
            // a double infinity or NaN before the int cast.
            return (int)(((double)speed / (double)maxMotorspeed) * 100);
        }

        public static float ToolOutputSpeedInRPM(uint ToolMaxMotorSpeed, double ASC, int NumberOfPoles)
        {
            // 0.008333... is 1/120. Example: 6000 * 0.5 * 4 / 120 = 100.
            return (float)(ToolMaxMotorSpeed * ASC * NumberOfPoles * 0.008333333333333333);
        }

        public static float ActualToolSpeed(uint ToolMaxMotorSpeed, float SpeedInRPM, double ASC, int NumberOfPoles)
        {
            // Same output-speed formula as ToolOutputSpeedInRPM. The result scales SpeedInRPM by
            // ToolMaxMotorSpeed over that output speed, so it is the inverse of
            // ToolOutputSpeedInRPM. A zero ASC, pole count or max speed makes the divisor zero,
            // and the float result becomes infinity or NaN.
            double ToolOutputSpeed = ToolMaxMotorSpeed * ASC * NumberOfPoles * 0.008333333333333333;

            return (float)((SpeedInRPM / ToolOutputSpeed) * ToolMaxMotorSpeed);
        }

        public static int SpeedValActual(int SpeedValInPercent, uint MaxMotorSpeed)
        {
            // Multiplies in long before the int cast so a large percent times a large max speed
            // does not wrap in uint. Example: 50% of 3000 gives 150000 / 100 = 1500. The int cast
            // comes before the division, so a product above int.MaxValue wraps.
            int ActualSpeed = (int)((long)SpeedValInPercent * MaxMotorSpeed) / 100;
            return ActualSpeed;
        }

        public static float GetPercentVal(this float value, float percent)
        {
            return value * percent / 100;
        }

        public static float ActualValue(int ValInPercent)
        {
            return ValInPercent / 100f;
        }
        /// <summary>
        /// Converts any unit to Nm which is a standard unit in sqtool
        /// </summary>
        /// <param name="torqueVal"></param>
        /// <param name="torqueInputUnit"></param>
        public static double ConvertTorqueToNm(float torqueVal, TorqueUnits torqueInputUnit)
        {
            double ConvertedVal = 0;

            switch (torqueInputUnit)
            {
                case TorqueUnits.Nm:
                    ConvertedVal = torqueVal;
                    break;
                // Factors are rounded, so Nm to Inlbs and back may not return the exact input. The
                // result is also rounded to 3 decimals.
                case TorqueUnits.dNm:
                    ConvertedVal = (double)torqueVal * 0.1;
                    break;
                case TorqueUnits.Inlbs:
                    ConvertedVal = (double)torqueVal * 0.113;
                    break;
                case TorqueUnits.Ftlbs:
                    ConvertedVal = (double)torqueVal * 1.356;
                    break;
            }

            //round off to 3 decimal places
            return Math.Round(ConvertedVal, 3);
        }

        /// <summary>
        /// Converts torque into corresponding torque unit defined by user and returns the converted value as float.
        /// </summary>
        public static float ConvertTorque(double torqueValInNm, TorqueUnits torqueOutputUnit)
        {
            double ConvertedVal = 0;

            switch (torqueOutputUnit)
            {

                case TorqueUnits.Nm:
                    ConvertedVal = torqueValInNm;
                    break;
                case TorqueUnits.dNm:
                    ConvertedVal = torqueValInNm / 0.1;
                    break;
                case TorqueUnits.Inlbs:
                    ConvertedVal = torqueValInNm / 0.113;
                    break;
                case TorqueUnits.Ftlbs:
                    ConvertedVal = (torqueValInNm) / 1.356;
                    break;
            }

            return (float)ConvertedVal;
        }

        public static string UpdateUnit(string CurrentUnit)
        {
            string unit = CurrentUnit;
            switch (unit)
            {
                case "Nm":
                    return "Nm";
                case "Inlbs":
                    return "In-lbs";
                case "Ftlbs":
                    return "Ft-lbs";
                case "dNm":
                    return "d-Nm";

            }
            // Strings that are not recognised pass through unchanged.
            return unit;
        }

        public static TorqueUnits TorqueDispUnits(string userSelectedTorqueUnit)
        {
            switch (userSelectedTorqueUnit)
            {
                case "Nm":
                    return TorqueUnits.Nm;
                case "In-lbs":
                    return TorqueUnits.Inlbs;
                case "Ft-lbs":
                    return TorqueUnits.Ftlbs;
                case "d-Nm":
                    return TorqueUnits.dNm;
            }
            //default Nm
            return TorqueUnits.Nm;
        }

        public static string TorqueUnitsInString(int TorqueDispUnit)
        {
            if (TorqueDispUnit == 0)
            {
                return "Nm";
            }
            else if (TorqueDispUnit == 1)
            {
                return "In-lbs";
            }
            else if (TorqueDispUnit == 2)
            {
                return "Ft-lbs";
            }
            else if (TorqueDispUnit == 3)
            {
                return "d-Nm";
            }
            // Any index outside 0 to 3 gives null.
            return null;
        }

        public static float UpdateTorqueParams(float CurrentTorque, TorqueUnits CurrentDispUnit, TorqueUnits TargetDispUnit)
        {
            return ConvertTorque(ConvertTorqueToNm(CurrentTorque, CurrentDispUnit), TargetDispUnit);
        }

        /// <summary>
        /// Converts a torque in Nm to the display unit code (TorqueUnits numbering), rounded to 3
        /// decimals.
        /// </summary>
        public static float ConvertNm_To_DisplayUnit(float torqueValInNm, int displayUnit)
        {
            return (float)Math.Round(ConvertTorque(torqueValInNm, (TorqueUnits)displayUnit), 3);
        }

        /// <summary>
        /// Converts a torque in the display unit code (TorqueUnits numbering) to Nm.
        /// </summary>
        public static float ConvertDisplayUnit_To_Nm(float torqueVal, int displayUnit)
        {
            return (float)ConvertTorqueToNm(torqueVal, (TorqueUnits)displayUnit);
        }

        public static TighteningModes TighteningMode(string UserSelectedStrategy)
        {
            switch (UserSelectedStrategy)
            {
                case "Angle":
                    return TighteningModes.Angle;
                case "Torque":
                    return TighteningModes.Torque;
                    case "PrevailingTorque":
                    return TighteningModes.PrevailingTorque;
            }

            // Unknown or null input falls back to Torque.
            return TighteningModes.Torque;
        }

        public static bool ValidateNumber(string s)
        {
            decimal decimalValue;
            return decimal.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimalValue);
        }


        public static string CurrentTighteningMode(int TighteningMode)
        {
            switch(TighteningMode)
            {
                case 0:
                    return "Torque";
                case 1:
                    return "Angle";
            }

            // Only 0 and 1 are mapped. PrevailingTorque has no code here and shows as Torque.
            return "Torque";
        }

        public static string CurrentToolStrategy(int strategy)
        {
            switch (strategy)
            {
                
                case 0:
                    return "Torque";
                case 1:
                    return "Angle";
               
            }
            return "Torque";
        }

        public static string CycleResultStatus(int High, int Low)
        {
            string Status = "Pass";
            if (High == 0 && Low == 0)
            {
                Status = "Pass";
            }
            else if (High == 0 && Low > 0)
            {
                Status = "Low";
            }
            else if (High > 0 && Low == 0)
            {
                Status = "High";
            }
            else if (High > 0 && Low > 0)
            {
                Status = "Fail";
            }

            return Status;
        }

        /// <summary>
        /// size must not exceed array.Length, or this throws IndexOutOfRangeException.
        /// </summary>
        public static void InitializeArray<T>(ref T[] array, T value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                array[i] = value;
            }
        }
    }
}
