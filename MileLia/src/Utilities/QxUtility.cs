/*
 * Decodes fixed-layout byte payloads read from a tool into model objects, with one static method
 * per page type: current status, transient radio data, memory map, end-of-run and cycle-log
 * records, factory and user calibration, general settings and per-step configuration. Each method
 * copies slices at fixed offsets into small arrays and hands them to Util converters or
 * BitConverter. Every offset is tied to the page layout, and a payload shorter than the highest
 * offset read makes the indexing or Array.Copy throw. No state is shared between calls, so the
 * methods can be called in any order. GetCycleLogResults and ToolQxFeaturesFromModel classify
 * values that have already been decoded, not raw pages.
 */
using Plugin.Connectivity;
using static MileLia.BusinessLogic.Constants;
using MileLia.Model;
using System;
using System.Net.NetworkInformation;
using System.Text;

namespace MileLia.Utilities
{
    /// <summary>
    /// Holds only static, stateless decoders, so nothing has to be constructed or initialised
    /// before use.
    /// </summary>
    public class QxUtility
    {
        /// <summary>
        /// Splits a status page of at least 64 bytes into fields. It slices 4-byte values from 0-7,
        /// 9-32, 36-39 and 47-50, and reads bytes 8, 33-35, 40-46 and 51-63 one or two at a time.
        /// Fields typed as byte arrays keep the page's bytes without conversion.
        /// </summary>
        public static ToolCurrentStatusPage GetToolCurrentStatus(byte[] payload)
        {
            ToolCurrentStatusPage toolCurrentStatus = new ToolCurrentStatusPage();
            byte[] ToolLocation = new byte[4];
            byte[] CycleLogRef = new byte[4];
            byte[] DisplaySoftwareVersion = new byte[4];
            byte[] MotorSoftwareVersion = new byte[4];
            byte[] RfSoftwareVersion = new byte[4];
            byte[] ToolMaxTorque = new byte[4];
            byte[] LifeTimeCycleCount = new byte[4];
            byte[] CycleCount = new byte[4];
            byte[] CycleLogTXRef = new byte[4];
            Array.Copy(payload, 0, ToolLocation, 0, 4);
            Array.Copy(payload, 4, CycleLogRef, 0, 4);
            Array.Copy(payload, 9, DisplaySoftwareVersion, 0, 4);
            Array.Copy(payload, 13, MotorSoftwareVersion, 0, 4);
            Array.Copy(payload, 17, RfSoftwareVersion, 0, 4);
            Array.Copy(payload, 21, ToolMaxTorque, 0, 4);
            Array.Copy(payload, 36, CycleLogTXRef, 0, 4);
            // MaxMotorSpeed is built from bytes 25-28 directly instead of by Array.Copy. It sits
            // between ToolMaxTorque (21-24) and LifeTimeCycleCount (29-32).
            byte[] MaxMotorSpeed1 = new byte[] { payload[25], payload[26], payload[27], payload[28] };
            Array.Copy(payload, 29, LifeTimeCycleCount, 0, 4);
            Array.Copy(payload, 47, CycleCount, 0, 4);
            toolCurrentStatus.ToolLocation = Util.BytesToUInt(ToolLocation);
            // This value is read through BitConverter, so its byte order is the platform's, while
            // ToolLocation and the counts go through Util.BytesToUInt. Bytes FF FF FF FF on a
            // little-endian host give -1, and the cast turns that into 4294967295.
            toolCurrentStatus.CycleLogRef = (uint)BitConverter.ToInt32(CycleLogRef, 0);
            // Byte 8 sits between the two 4-byte references, which is why the version fields start
            // at offset 9 and not 8.
            toolCurrentStatus.CycleLogRollOver = payload[8];
            toolCurrentStatus.DisplaySoftwareVersion = Util.GetCustomStringFromBytes(DisplaySoftwareVersion);
            toolCurrentStatus.MotorSoftwareVersion = Util.GetCustomStringFromBytes(MotorSoftwareVersion);
            toolCurrentStatus.RfSoftwareVersion = Util.GetCustomStringFromBytes(RfSoftwareVersion);
            toolCurrentStatus.ToolMaxTorque = Util.ByteArrayToFloat(ToolMaxTorque);
            toolCurrentStatus.MaxMotorSpeed = Util.BytesToUInt(MaxMotorSpeed1);
            toolCurrentStatus.LifeTimeCycleCount = Util.BytesToUInt(LifeTimeCycleCount);
            // Convert.ToChar maps the byte to the character with that code, so 0x31 becomes '1',
            // not the number 1.
            toolCurrentStatus.Wireless_Present_Flag = Convert.ToChar(payload[33]);
            // The byte at 35 is passed before the byte at 34, so the pair is combined in the
            // reverse of its payload order.
            toolCurrentStatus.ToolType = Util.CombineConvertBytesToInt(payload[35], payload[34]);
            toolCurrentStatus.CycleLogTXRef = (uint)BitConverter.ToInt32(CycleLogTXRef, 0);
            toolCurrentStatus.CurrentFaultPage = new byte[] { payload[40] };
            toolCurrentStatus.CurrentFaultRef = new byte[] { payload[41] };
            toolCurrentStatus.ToolLockedFlag = new byte[] { payload[42] };
            toolCurrentStatus.RamPageOffset = new byte[] { payload[43], payload[44] };
            toolCurrentStatus.RamPageWriteCount = new byte[] { payload[45], payload[46] };
            toolCurrentStatus.CycleCount = Util.BytesToUInt(CycleCount);
            toolCurrentStatus.ActiveConfig = payload[51];
            toolCurrentStatus.ToolEnabledFlag = new byte[] { payload[52] };
            toolCurrentStatus.ValidConfigMap = new byte[] { payload[53] };
            toolCurrentStatus.LastCycleState = Convert.ToChar(payload[54]);
            toolCurrentStatus.DebugCounter1 = new byte[] { payload[55], payload[56] };
            toolCurrentStatus.DebugCounter2 = new byte[] { payload[57], payload[58] };
            toolCurrentStatus.DebugCounter3 = new byte[] { payload[59], payload[60] };
            toolCurrentStatus.DebugCounter4 = new byte[] { payload[61], payload[62] };
            // When byte 63 is 0xFF, QXFeatures is not assigned here and keeps the value the new
            // ToolCurrentStatusPage starts with.
            if (payload[63] != 0xFF)
            {
                string convert2Binary = Util.Byte2Binary(payload[63]);
                // Only the character at index 7 of the string returned by Util.Byte2Binary decides
                // the flag; the other positions are ignored.
                if (convert2Binary[7] == '1')
                {
                    toolCurrentStatus.QXFeatures = 1;
                }
                else
                {
                    toolCurrentStatus.QXFeatures = 0;
                }
            }

            return toolCurrentStatus;
        }

        /// <summary>
        /// Reads the radio page: an 8-byte address at 0-7, a 2-byte PAN id at 8-9, the channel at
        /// 10, the power at 11 and the wireless flag at 20. The payload therefore needs at least 21
        /// bytes.
        /// </summary>
        public static ToolTransientData GetToolTransientData(byte[] payload)
        {
            ToolTransientData toolTransientData = new ToolTransientData();
            byte[] ToolLocalMacAddress = new byte[8];
            byte[] PanId = new byte[2];
            byte[] RFChannel = new byte[1];
            byte[] TXPower = new byte[1];
            Array.Copy(payload, 0, ToolLocalMacAddress, 0, 8);
            Array.Copy(payload, 8, PanId, 0, 2);
            Array.Copy(payload, 10, RFChannel, 0, 1);
            Array.Copy(payload, 11, TXPower, 0, 1);
            // The address is kept as the text returned by Util.ByteArrayToHexString, not as raw
            // bytes.
            toolTransientData.ToolLocalMacAddress = Util.ByteArrayToHexString(ToolLocalMacAddress);
            // Convert.ToBoolean on a byte gives true for any non-zero value, so both 0x01 and 0xFF
            // enable wireless.
            toolTransientData.WirelessEnabledFlag = Convert.ToBoolean(payload[20]);
            // PanId stores the separately allocated 2-byte array, so later writes to payload do
            // not reach it.
            toolTransientData.PanId = PanId;
            // Channel and power are taken straight from payload bytes 10 and 11. Each is one
            // unsigned byte widened, so its range is 0-255.
            toolTransientData.RFChannel = Convert.ToInt16(payload[10]);
            toolTransientData.TXPower = Convert.ToInt32(payload[11]);

            return toolTransientData;
        }

        /// <summary>
        /// Reads eight 2-byte start-page numbers from a memory-map page of at least 20 bytes,
        /// skipping bytes 8-9 and 16-17. Each pair keeps its payload order and is turned into a
        /// number by Util.ConvertBytesToInt.
        /// </summary>
        public static MemoryMap GetMemoryMap(byte[] payload)
        {
            MemoryMap memoryMap = new MemoryMap();
            byte[] FirmwardDataStartPage = new byte[2] { payload[0], payload[1] };
            byte[] FactorySettingStartPage = new byte[2] { payload[2], payload[3] };
            byte[] FactoryCalibrationDataStartPage = new byte[2] { payload[4], payload[5] };
            byte[] UserCalibrationDataStartPage = new byte[2] { payload[6], payload[7] };
            byte[] ConfigurationSettingsDataStartPage = new byte[2] { payload[10], payload[11] };
            byte[] CycleLogDataStartPage = new byte[2] { payload[12], payload[13] };
            byte[] GeneralSettingsDataStartPage = new byte[2] { payload[14], payload[15] };
            byte[] WirlessSettingsStartPage = new byte[2] { payload[18], payload[19] };
            memoryMap.FirmwareDataStartPage = Util.ConvertBytesToInt(FirmwardDataStartPage);
            memoryMap.FactoryCalibrationDataStartPage = Util.ConvertBytesToInt(FactoryCalibrationDataStartPage);
            memoryMap.FactorySettingsStartPage = Util.ConvertBytesToInt(FactorySettingStartPage);
            memoryMap.UserCalibrationDataStartPage = Util.ConvertBytesToInt(UserCalibrationDataStartPage);
            memoryMap.GeneralSettingsDataStartPage= Util.ConvertBytesToInt(GeneralSettingsDataStartPage);
            memoryMap.ConfigurationDataStartPage= Util.ConvertBytesToInt(ConfigurationSettingsDataStartPage);
            memoryMap.CycleLogDataStartPage= Util.ConvertBytesToInt(CycleLogDataStartPage);
            memoryMap.WirlessSettingsStartPage= Util.ConvertBytesToInt(WirlessSettingsStartPage);
            return memoryMap;
        }

        /// <summary>
        /// Decodes a 64-byte end-of-run record. It reads counts at 4-11, single-byte codes at
        /// 12-14, 17 and 18, four status bytes at 19-22, torque and angle values and limits at
        /// 23-54, the strategy byte at 55 and an 8-byte time stamp at 56-63. Bytes 0-3 and 15-16
        /// are not read here. The layout matches what GetCycleLogData reads.
        /// </summary>
        public static EORModel EndofRunData(byte[] payload)
        {
            EORModel eor = new EORModel();
            // The four status bytes are kept as one number here and are also split bit by bit into
            // the flag fields below.
            byte[] EOR_cycle_status = new byte[] { payload[19], payload[20], payload[21], payload[22] };
            byte[] EOR_Peak_Angle = new byte[] { payload[27], payload[28], payload[29], payload[30] };
            byte[] EOR_Peak_Torque = new byte[] { payload[23], payload[24], payload[25], payload[26] };
            byte[] EOR_Target = new byte[] { payload[35], payload[36], payload[37], payload[38] };
            byte[] EOR_Torque_High_Lim = new byte[] { payload[39], payload[40], payload[41], payload[42] };
            byte[] EOR_Torque_Low_Lim = new byte[] { payload[43], payload[44], payload[45], payload[46] };
            byte[] EOR_Angle_High_Lim = new byte[] { payload[47], payload[48], payload[49], payload[50] };
            byte[] EOR_Angle_Low_Lim = new byte[] { payload[51], payload[52], payload[53], payload[54] };
            // The time stamp is passed to Util.ConvertBytesToInt, while GetCycleLogData passes the
            // same eight bytes to Util.ByteArrayToDateTime.
            byte[] EOR_Time_Stamp = new byte[] { payload[56], payload[57], payload[58], payload[59], payload[60], payload[61], payload[62], payload[63] };
            eor.CL_Fault_Code = Convert.ToInt32(payload[12]);
            eor.CL_Gang_Count = Convert.ToInt32(payload[13]);
            byte[] LifeTimeCycle = new byte[] { payload[4], payload[5], payload[6], payload[7] };
            byte[] CycleCount = new byte[] { payload[8], payload[9], payload[10], payload[11] };
            eor.EOR_cycle_status = Util.ConvertBytesToInt(EOR_cycle_status);
            eor.CL_Total_GangCount = Convert.ToInt32(payload[14]);
            eor.EOR_Step_ID = Convert.ToInt32(payload[18]);
            eor.EOR_Config_ID = Convert.ToInt32(payload[17]);
            eor.EOR_Torque_High_Lim = Util.ByteArrayToFloat(EOR_Torque_High_Lim);
            eor.EOR_Peak_Angle = Util.ConvertBytesToInt(EOR_Peak_Angle);
            // The strategy is bit 0 of byte 55; the top two bits are the ETS mode read in
            // GetCycleLogData.
            eor.EOR_Strategy = payload[55] & 0x01;
            eor.EOR_Peak_Torque = Util.ByteArrayToFloat(EOR_Peak_Torque);
            eor.EOR_Torque_Low_Lim = Util.ByteArrayToFloat(EOR_Torque_Low_Lim);
            // The angle limits use BitConverter (platform byte order) and a uint cast, whereas
            // EOR_Peak_Angle above uses Util.ConvertBytesToInt.
            eor.EOR_Angle_High_Lim = (uint)BitConverter.ToInt32(EOR_Angle_High_Lim, 0);
            eor.EOR_Angle_Low_Lim = (uint)BitConverter.ToInt32(EOR_Angle_Low_Lim, 0);
            eor.EOR_Time_Stamp = Util.ConvertBytesToInt(EOR_Time_Stamp);
            eor.EOR_Target = Util.ByteArrayToFloat(EOR_Target);
            eor.LifeTimeCycleCount = (uint)BitConverter.ToInt32(LifeTimeCycle, 0);
            eor.CycleCount = (uint)BitConverter.ToInt32(CycleCount, 0);
            // Each flag keeps the masked bit at its place value, not 0 or 1. For example, with
            // payload[19] = 0x28, MotorStall is 8, HigTemperatureFailure is 32 and the other
            // byte-19 flags are 0. Test these flags against zero, not against 1.
            eor.Battery = payload[19] & 0x01;
            eor.InvalidHallState = (payload[19] & 0x02);
            eor.I2T = payload[19] & 0x04;
            eor.MotorStall = payload[19] & 0x08;
            eor.HighCurrentFailure = payload[19] & 0x10;
            eor.HigTemperatureFailure = payload[19] & 0x20;
            eor.CurrentOffsetFailure = payload[19] & 0x80;
            // Bit 0x40 of each status byte is read as its own flag.
            eor.ShuntCalibrationFailure = payload[19] & 0x40;
            // Byte 20 carries the torque offset, transducer, timeout and limit flags; its 0x40 bit
            // is CurrentPlausibilityHigh.
            eor.TorqueOffsetFailure = payload[20] & 0x01;
            eor.TransducerFailure = payload[20] & 0x02;
            eor.StepTimeout = payload[20] & 0x04;
            eor.ConfigurationDownloadTimeout = payload[20] & 0x08;
            eor.HighTorque = payload[20] & 0x10;
            eor.HighAngle = payload[20] & 0x20;
            eor.CurrentPlausibilityHigh = payload[20] & 0x40;
            eor.LowTorque = payload[20] & 0x80;
            // Bits 0x80 and 0x40 of byte 21 are assigned in reverse order below, so read the
            // mapping by mask, not by line order.
            eor.LowAngle = payload[21] & 0x01;
            eor.CurrentPlausibilityLowFailure = payload[21] & 0x02;
            eor.EarlyTriggerRelease = payload[21] & 0x04;
            eor.watchdog = payload[21] & 0x08;
            eor.BrakeTimeout = payload[21] & 0x10;
            eor.FailuretoSendEOR = payload[21] & 0x20;
            eor.StateMachineReset = payload[21] & 0x80;
            eor.InvalidConfiguration = payload[21] & 0x40;
            // Byte 22 holds the battery, voltage and power-state bits, again stored as masked
            // values, such as 0x20 for CriticalLowBatteryFault.
            eor.StepIncomplete = payload[22] & 0x01;
            eor.TareCompensationFault = (payload[22] & 0x02);
            eor.Spare = (payload[22] & 0x04);
            eor.BatteryFault = (payload[22] & 0x08);
            eor.LowBusVoltage = (payload[22] & 0x10);
            eor.CriticalLowBatteryFault = (payload[22] & 0x20);
            eor.ToolShuttingDown = (payload[22] & 0x80);
            eor.Wakeup = (payload[22] & 0x40);
            return eor;
        }

        /// <summary>
        ///This method used to get FactorySettingsA
        /// </summary>
        /// <param name="payload">Byte array of response data</param>
        /// <returns></returns>
        public static FactorySettingsA GetFactorySettingsA(byte[] payload)
        {
            // Splits a 64-byte page into a 32-byte model number and two 16-byte serial numbers.
            // Each slice is turned into hex text by Util.ByteArrayToHexString and then back into
            // characters by Util.HEX2ASCII.
            FactorySettingsA factorySettingsA = new FactorySettingsA();
            byte[] FactorySetModelNumber = new byte[32];
            byte[] ToolSerialNumber = new byte[16];
            byte[] TransducerSerialNumber = new byte[16];
            Array.Copy(payload, 0, FactorySetModelNumber, 0, 32);
            Array.Copy(payload, 32, ToolSerialNumber, 0, 16);
            Array.Copy(payload, 48, TransducerSerialNumber, 0, 16);
            factorySettingsA.FactorySetModelNumber = Util.HEX2ASCII(Util.ByteArrayToHexString(FactorySetModelNumber));
            factorySettingsA.ToolSerialNumber = Util.HEX2ASCII(Util.ByteArrayToHexString(ToolSerialNumber));
            factorySettingsA.TransducerSerialNumber = Util.HEX2ASCII(Util.ByteArrayToHexString(TransducerSerialNumber));
            return factorySettingsA;
        }

        /// <summary>
        /// This method used to get FactorySettingsB
        /// </summary>
        /// <param name="payload">Byte array of response data</param>
        /// <returns></returns>
        public static FactorySettingsB GetFactorySettingB(byte[] payload)
        {
            // Only byte 42 of the page is read, so the payload needs at least 43 bytes. Any other
            // FactorySettingsB field is left as new FactorySettingsB() sets it.
            FactorySettingsB factorySettingsB = new FactorySettingsB();
            factorySettingsB.NumberOfPoles = Convert.ToInt32(payload[42]);
            return factorySettingsB;
        }

        /// <summary>
        /// This method is used to get FactoryCalibrationSettingds
        /// </summary>
        /// <param name="payload">Byte array of response data</param>
        /// <returns></returns>
        public static FactoryCalibrationSettings GetFactoryCalibSettings(byte[] payload)
        {
            // Uses a 28-byte layout: an 8-byte time stamp and a float for the TR value, a second
            // 8-byte time stamp with a float for the angle scale constant, then a float at 24-27.
            // GetUserCalibrationSettings uses identical offsets for its page.
            FactoryCalibrationSettings factoryCalibrationSettings = new FactoryCalibrationSettings();
            byte[] TRCalibTimeStamp = new byte[8];
            byte[] TRValue = new byte[4];
            byte[] ASCCalibTimeStamp = new byte[8];
            byte[] AngleScaleConstant = new byte[4];
            byte[] KtSensitivityFactor = new byte[4];
            Array.Copy(payload, 0, TRCalibTimeStamp, 0, 8);
            Array.Copy(payload, 8, TRValue, 0, 4);
            Array.Copy(payload, 12, ASCCalibTimeStamp, 0, 8);
            Array.Copy(payload, 20, AngleScaleConstant, 0, 4);
            Array.Copy(payload, 24, KtSensitivityFactor, 0, 4);
            factoryCalibrationSettings.TRCalibTimeStamp = Util.ByteArrayToDateTime(TRCalibTimeStamp);
            factoryCalibrationSettings.TRValue = Util.ByteArrayToFloat(TRValue);
            factoryCalibrationSettings.ASCCalibTimeStamp = Util.ByteArrayToDateTime(ASCCalibTimeStamp);
            factoryCalibrationSettings.AngleScaleConstant = Util.ByteArrayToFloat(AngleScaleConstant);
            factoryCalibrationSettings.KtSensitivityFactor = Util.ByteArrayToFloat(KtSensitivityFactor);
            return factoryCalibrationSettings;
        }

        /// <summary>
        /// This method used to get UserCalibrationSettings
        /// </summary>
        /// <param name="payload">Byte array of response data</param>
        /// <returns></returns>
        public static UserCalibrationSettings GetUserCalibrationSettings(byte[] payload)
        {
            // Uses the same 28-byte layout and the same Util converters as
            // GetFactoryCalibSettings, but fills a UserCalibrationSettings.
            UserCalibrationSettings userCalibrationSettings = new UserCalibrationSettings();
            byte[] TRCalibTimeStamp = new byte[8];
            byte[] TRValue = new byte[4];
            byte[] ASCCalibTimeStamp = new byte[8];
            byte[] AngleScaleConstant = new byte[4];
            byte[] KtSensitivityFactor = new byte[4];
            Array.Copy(payload, 0, TRCalibTimeStamp, 0, 8);
            Array.Copy(payload, 8, TRValue, 0, 4);
            Array.Copy(payload, 12, ASCCalibTimeStamp, 0, 8);
            Array.Copy(payload, 20, AngleScaleConstant, 0, 4);
            Array.Copy(payload, 24, KtSensitivityFactor, 0, 4);
            userCalibrationSettings.TRCalibTimeStamp = Util.ByteArrayToDateTime(TRCalibTimeStamp);
            userCalibrationSettings.TRValue = Util.ByteArrayToFloat(TRValue);
            userCalibrationSettings.ASCCalibTimeStamp = Util.ByteArrayToDateTime(ASCCalibTimeStamp);
            userCalibrationSettings.AngleScaleConstant = Util.ByteArrayToFloat(AngleScaleConstant);
            userCalibrationSettings.KtSensitivityFactor = Util.ByteArrayToFloat(KtSensitivityFactor);
            return userCalibrationSettings;
        }

        /// <summary>
        /// This method used to get GeneralConfiguration Details
        /// </summary>
        /// <param name="payload">Byte array of response data</param>
        /// <returns></returns>
        public static GeneralConfiguration GetGeneralConfigDetails(byte[] payload)
        {
            // Reads single bytes at 0-8, 21-25, 32 and 63, and 4-byte values at 9-20 and 33-36, so
            // the payload needs at least 64 bytes.
            GeneralConfiguration generalConfiguration = new GeneralConfiguration();
            byte[] cP_HighLim = new byte[4];
            byte[] cP_LowLim = new byte[4];
            byte[] cycle_Delay = new byte[4];
            byte[] curve_Transfer_Settings = new byte[4];
            Array.Copy(payload, 13, cP_HighLim, 0, 4);
            // The low limit comes first in the page, at 9-12, and the high limit follows at 13-16.
            Array.Copy(payload, 9, cP_LowLim, 0, 4);
            Array.Copy(payload, 17, cycle_Delay, 0, 4);
            Array.Copy(payload, 33, curve_Transfer_Settings, 0, 4);
            generalConfiguration.Config_ID = Convert.ToUInt16(payload[0]);
            generalConfiguration.Curve_Transfer_Settings = Util.BytesToUInt(curve_Transfer_Settings);
            generalConfiguration.Cur_Asbly_Complete_Flag = Convert.ToUInt16(payload[21]);
            // Byte 24 is also the source of ReverseForwardSpeed below.
            generalConfiguration.Cur_Assy_Complete = Convert.ToUInt16(payload[24]);
            generalConfiguration.Cur_CP_Enabled = Convert.ToUInt16(payload[8]);
            generalConfiguration.Cur_CP_HighLim = Util.ConvertBytesToInt(cP_HighLim);
            generalConfiguration.Cur_CP_LowLim = Util.ConvertBytesToInt(cP_LowLim);
            generalConfiguration.Cur_Cycle_Delay = Util.ConvertBytesToInt(cycle_Delay);
            generalConfiguration.Cur_Gang_Count = Convert.ToUInt16(payload[5]);
            generalConfiguration.Cur_Gang_Count_Error_Flag = Convert.ToUInt16(payload[63]);
            generalConfiguration.Cur_IO_Interlock_Value = Convert.ToUInt16(payload[23]);
            generalConfiguration.Cur_Next_Config = Convert.ToUInt16(payload[6]);
            generalConfiguration.Cur_Num_Steps = Convert.ToUInt16(payload[2]);
            generalConfiguration.Cur_RattlerMode = Convert.ToUInt16(payload[32]);
            generalConfiguration.Cur_Reset_Config_ID = Convert.ToUInt16(payload[22]);
            generalConfiguration.Cur_Step = Convert.ToUInt16(payload[3]);
            generalConfiguration.Cur_Tightening_Mode = Convert.ToUInt16(payload[7]);
            generalConfiguration.Cur_Total_Gang = Convert.ToUInt16(payload[4]);
            generalConfiguration.ProgrammedSteps = Convert.ToUInt16(payload[25]);
            generalConfiguration.DisplayUnit = Convert.ToUInt16(payload[1]);
            generalConfiguration.Cur_Total_Gang = Convert.ToUInt16(payload[4]);
            generalConfiguration.ReverseForwardSpeed = Convert.ToUInt16(payload[24]);
            return generalConfiguration;
        }

        /// <summary>
        /// Thsi method is used to get ConfigurationDetails
        /// </summary>
        /// <param name="payload">Byte array of response data</param>
        /// <returns></returns>
        public static ConfigurationData GetConfigData(byte[] payload)
        {
            // Decodes one step's settings from a payload of at least 45 bytes. The layout is: step
            // id at 0, control flags at 1-2, strategy at 3, timeout at 4-5, threshold at 6-9,
            // shift-down point at 10-13, shift-down type at 14, target at 15-18, torque limits at
            // 19-26, angle limits at 27-34, three 2-byte speeds at 35-40 and acceleration at
            // 41-44.
            ConfigurationData configurationData = new ConfigurationData();
            byte[] target = new byte[4];
            byte[] threshold = new byte[4];
            byte[] torque_High_Limit = new byte[4];
            byte[] torque_Low_Limit = new byte[4];
            byte[] angle_High_Limit = new byte[4];
            byte[] angle_Low_Limit = new byte[4];
            byte[] acceleration = new byte[4];
            byte[] shiftdown_pt = new byte[4];
            byte[] controlFlags = new byte[2] { payload[1], payload[2] };
            byte[] free_Speed = new byte[2] { payload[39], payload[40] };
            byte[] motor_Speed = new byte[2] { payload[35], payload[36] };
            byte[] shiftDown_Speed = new byte[2] { payload[37], payload[38] };
            byte[] step_Timeout = new byte[] { payload[4], payload[5] };

            Array.Copy(payload, 10, shiftdown_pt, 0, 4);
            Array.Copy(payload, 6, threshold, 0, 4);
            Array.Copy(payload, 41, acceleration, 0, 4);
            Array.Copy(payload, 27, angle_High_Limit, 0, 4);
            Array.Copy(payload, 31, angle_Low_Limit, 0, 4);
            Array.Copy(payload, 19, torque_High_Limit, 0, 4);
            Array.Copy(payload, 23, torque_Low_Limit, 0, 4);
            Array.Copy(payload, 15, target, 0, 4);

            configurationData.Acceleration = Util.ByteArrayToFloat(acceleration);
            // The angle limits are read as signed 32-bit values through BitConverter and then
            // cast, so a stored -1 becomes 4294967295.
            configurationData.Angle_High_Limit = (uint)BitConverter.ToInt32(angle_High_Limit, 0);
            configurationData.Angle_Low_Limit = (uint)BitConverter.ToInt32(angle_Low_Limit, 0);
            configurationData.Control_Flags = Util.ConvertBytesToInt(controlFlags);
            configurationData.Free_Speed = Util.ConvertBytesToInt(free_Speed);
            configurationData.Motor_Speed = Util.ConvertBytesToInt(motor_Speed);
            configurationData.Shiftdown_pt = Util.ByteArrayToFloat(shiftdown_pt);
            configurationData.Shiftdown_Speed = Util.ConvertBytesToInt(shiftDown_Speed);
            configurationData.Shiftdown_type = Convert.ToUInt16(payload[14]);
            configurationData.Step_Id = Convert.ToUInt16(payload[0]);
            // Step_Timeout uses BitConverter.ToUInt16, so its two bytes are read in the platform's
            // byte order, while the other 2-byte fields go through Util.ConvertBytesToInt.
            configurationData.Step_Timeout = BitConverter.ToUInt16(step_Timeout, 0);
            configurationData.Strategy = Convert.ToUInt16(payload[3]);
            configurationData.Target = Util.ByteArrayToFloat(target);
            configurationData.Threshold = Util.ByteArrayToFloat(threshold);
            configurationData.Torque_High_Limit = Util.ByteArrayToFloat(torque_High_Limit);
            configurationData.Torque_Low_Limit = Util.ByteArrayToFloat(torque_Low_Limit);

            return configurationData;
        }

        /// <summary>
        /// This method is used get Page9Details
        /// </summary>
        /// <param name="payload">Byte array of response data</param>
        /// <returns></returns>
        public static ConfigurationData GetPage9Data(byte[] payload)
        {
            // Reads only the target, the torque limits and the low angle limit, at the same
            // offsets GetConfigData uses, so it needs at least 35 bytes. The other
            // ConfigurationData fields, including Angle_High_Limit, are left as the constructor
            // sets them.
            ConfigurationData configuration = new ConfigurationData();
            byte[] target = new byte[4];
            Array.Copy(payload, 15, target, 0, 4);
            configuration.Target = Util.ByteArrayToFloat(target);

            byte[] angle_Low_Limit = new byte[4];
            Array.Copy(payload, 31, angle_Low_Limit, 0, 4);
            configuration.Angle_Low_Limit = (uint)BitConverter.ToInt32(angle_Low_Limit, 0);

            byte[] torque_High_Limit = new byte[4];
            Array.Copy(payload, 19, torque_High_Limit, 0, 4);
            configuration.Torque_High_Limit = Util.ByteArrayToFloat(torque_High_Limit);

            byte[] torque_Low_Limit = new byte[4];
            Array.Copy(payload, 23, torque_Low_Limit, 0, 4);
            configuration.Torque_Low_Limit = Util.ByteArrayToFloat(torque_Low_Limit);

            return configuration;
        }

        /// <summary>
        /// Thsi method is used to get CycleLogDetails
        /// </summary>
        /// <param name="payload">Byte array of response data</param>
        /// <returns></returns>
        public static CycleLogData GetCycleLogData(byte[] payload)
        {
            // Decodes a 64-byte cycle log entry whose layout matches the end-of-run record. It
            // reads counts at 4-11, single-byte codes at 12-18, raw motor status at 19-22, torque,
            // angle, current, target and limits at 23-54, the mode byte at 55 and the time stamp
            // at 56-63.
            CycleLogData cycleLogData = new CycleLogData();
            byte[] locationID = new byte[4] { payload[0], payload[1], payload[2], payload[3] };
            byte[] lifetimeCycleCount = new byte[4];
            Array.Copy(payload, 4, lifetimeCycleCount, 0, 4);
            byte[] cycleCount = new byte[4] { payload[8], payload[9], payload[10], payload[11] };
            // Motor current sits at 31-34, the slice that EndofRunData does not read.
            byte[] motorCurrent = new byte[4] { payload[31], payload[32], payload[33], payload[34] };
            byte[] rawMotorStatus = new byte[4] { payload[19], payload[20], payload[21], payload[22] };
            byte[] target = new byte[4] { payload[35], payload[36], payload[37], payload[38] };
            byte[] torqueLowLimit = new byte[4] { payload[43], payload[44], payload[45], payload[46] };
            byte[] torqueHighLimit = new byte[4] { payload[39], payload[40], payload[41], payload[42] };
            byte[] finalTorque = new byte[4] { payload[23], payload[24], payload[25], payload[26] };
            byte[] finalAngle = new byte[4] { payload[27], payload[28], payload[29], payload[30] };
            byte[] angleLowLimit = new byte[4] { payload[51], payload[52], payload[53], payload[54] };
            byte[] angleHighLimit = new byte[4] { payload[47], payload[48], payload[49], payload[50] };
            byte[] EORTimeStamp = new byte[8] { payload[56], payload[57], payload[58], payload[59], payload[60], payload[61], payload[62], payload[63] };
            cycleLogData.AngleHighLimit = (uint)BitConverter.ToInt32(angleHighLimit, 0);
            cycleLogData.AngleLowLimit = (uint)BitConverter.ToInt32(angleLowLimit, 0);
            cycleLogData.ConfigurationNumber = Convert.ToUInt16(payload[17]);
            cycleLogData.CurrentGangCount = Convert.ToUInt16(payload[13]);
            // Counts, angles and raw status go through BitConverter with a cast to uint, while
            // LocationID uses Util.BytesToUInt.
            cycleLogData.CycleCount = (uint)BitConverter.ToInt32(cycleCount, 0);
            cycleLogData.CycleStatus = Convert.ToUInt16(payload[12]);
            cycleLogData.EORTimeStamp = Util.ByteArrayToDateTime(EORTimeStamp);
            cycleLogData.FinalAngle = (uint)BitConverter.ToInt32(finalAngle, 0);
            cycleLogData.FinalTorque = Util.ByteArrayToFloat(finalTorque);
            cycleLogData.JointType = Convert.ToUInt16(payload[16]);
            cycleLogData.LastExecutedConfigurationStep = Convert.ToUInt16(payload[18]);
            cycleLogData.LifetimeCycleCount = (uint)BitConverter.ToInt32(lifetimeCycleCount, 0);
            cycleLogData.LocationID = Util.BytesToUInt(locationID);
            cycleLogData.MotorCurrent = Util.ByteArrayToFloat(motorCurrent);
            cycleLogData.RawMotorStatus = (uint)BitConverter.ToInt32(rawMotorStatus, 0);
            cycleLogData.Target = Util.ByteArrayToFloat(target);
            // TighteningMode takes the whole of byte 55, while EOR_Strategy below uses only its
            // top two bits.
            cycleLogData.TighteningMode = Convert.ToUInt16(payload[55]);
            cycleLogData.TorqueDisplayUnit = Convert.ToUInt16(payload[15]);
            cycleLogData.TorqueHighLimit = Util.ByteArrayToFloat(torqueHighLimit);
            cycleLogData.TorqueLowLimit = Util.ByteArrayToFloat(torqueLowLimit);
            cycleLogData.TotalGang = Convert.ToUInt16(payload[14]);
            // Several bytes feed two fields each: byte 12 gives CycleStatus and FaultCode, 16
            // gives JointType and BarCodeIndex, 17 gives ConfigurationNumber and ConfigID, and 18
            // gives LastExecutedConfigurationStep and StepID.
            cycleLogData.FaultCode = Convert.ToInt16(payload[12]);
            cycleLogData.BarCodeIndex = Convert.ToInt16(payload[16]);
            cycleLogData.ConfigID = Convert.ToInt16(payload[17]);
            cycleLogData.StepID = Convert.ToUInt16(payload[18]);
            // Masks the top two bits and shifts them down. For example, payload[55] = 0xC1 gives
            // 0xC0 and then 3, which is cast to ETSModeTypes. If the enum has no member with that
            // value, ToString returns the number as text, "3".
            byte byteValue = (byte)(payload[55] & 0xC0);
            byteValue >>= 6;
            cycleLogData.EOR_Strategy = ((ETSModeTypes)byteValue).ToString();

            return cycleLogData;
        }

        /// <summary>
        /// Turns a motor fault code into pass or fail texts using five bit masks. The masks are
        /// 262145 (0x40001, bits 0 and 18) for a general cycle fault, 4096 (bit 12) for high
        /// torque, 32768 (bit 15) for low torque, 8192 (bit 13) for high angle and 65536 (bit 16)
        /// for low angle. Other bits do not affect the result.
        /// </summary>
        public static CycleLogResult GetCycleLogResults(int Motor_FaultCode)
        {
            CycleLogResult cycleLogResult = new CycleLogResult();
            int cycleFaultMask = 262145;
            int highTorqueMask = 4096;
            int lowTorqueMask = 32768;
            int highAngleMask = 8192;
            int lowAngleMask = 65536;
            int cycleFault = Motor_FaultCode & cycleFaultMask;
            int highTorque = Motor_FaultCode & highTorqueMask;
            int lowTorque = Motor_FaultCode & lowTorqueMask;
            int highAngle = Motor_FaultCode & highAngleMask;
            int lowAngle = Motor_FaultCode & lowAngleMask;
            // Any selected bit fails the cycle. For 0x1000, highTorque is 4096, so TorqueResult
            // comes from Util.CycleResultStatus(4096, 0) and AngleResult from
            // Util.CycleResultStatus(0, 0). For 0x1, only cycleFault is set, and both results
            // still come from Util.CycleResultStatus called with zeros.
            if (cycleFault > 0 || highTorque > 0 || lowTorque > 0 || highAngle > 0 || lowAngle > 0)
            {
                cycleLogResult.CycleResult = "Fail";
                cycleLogResult.TorqueResult = Util.CycleResultStatus(highTorque, lowTorque);
                cycleLogResult.AngleResult = Util.CycleResultStatus(highAngle, lowAngle);
            }
            else
            {
                // The literal "Pass" texts are set only here, when none of the masked bits is set,
                // for example for a code of 0 or 0x2.
                cycleLogResult.CycleResult = "Pass";
                cycleLogResult.TorqueResult = "Pass";
                cycleLogResult.AngleResult = "Pass";
            }

            return cycleLogResult;
        }

        /// <summary>
        /// Reads the character at index 8 of a model number: 'P' gives false and 'E' gives true.
        /// Any other character, a null string or an empty string gives false.
        /// </summary>
        public static bool ToolQxFeaturesFromModel(string modelNumber)
        {
            if (!string.IsNullOrEmpty(modelNumber))
            {
                // The capacity argument only sizes the builder. A non-empty model number shorter
                // than nine characters makes the indexer below throw instead of returning false.
                StringBuilder stringBuilder = new StringBuilder(modelNumber, modelNumber.Length);
                if (stringBuilder[8].Equals('P'))
                {
                    return false;
                }
                else if(stringBuilder[8].Equals('E'))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
