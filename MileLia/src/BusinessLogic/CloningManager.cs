/*
 * Compares a saved tool backup with the connected tool and returns a RestoreValidations verdict
 * for each aspect it checks: model number, maximum torque, target torque after unit conversion,
 * MAC address, RF software version, feature strings, display and Wi-Fi settings. Every method is
 * static and keeps no state, so callers may run the checks in any order and combine the verdicts
 * themselves. The methods only compare their inputs and write nothing to a tool.
 */
using System;
using MileLia.Model;
using MileLia.Utilities;

namespace MileLia.BusinessLogic
{
	public static class CloningManager
	{

		/// <summary>
		/// Verdicts shared by every validator below; TX_POWER_INCREMNT and TX_POWER_DECREMNT come
		/// only from ValidateRfsw, and SKIP_WIFI_PAGE comes only from ValidateWifiSettings.
		/// </summary>
		public enum RestoreValidations
		{
			WRITE_ALL,
            SKIP_WIFI_PAGE,
            TX_POWER_INCREMNT,
            TX_POWER_DECREMNT,
            FAIL,
			NONE
		}

		public static RestoreValidations ValidateToolModelNumber(string SavedToolModelNumber, string ConnectedToolModelNumber)
		{
			// Only characters 3 to 7 of each model number are compared, ordinal and
			// case-sensitive, so "ABC12345X" and "XYZ12345Y" match; either string shorter than 8
			// characters makes Substring throw ArgumentOutOfRangeException.
			if (SavedToolModelNumber.Substring(3, 5).Equals(ConnectedToolModelNumber.Substring(3, 5)))
			{
                return RestoreValidations.WRITE_ALL;
            }
			return RestoreValidations.FAIL;
		}

		public static RestoreValidations ValidateToolMaxTorque(float backupToolMaxTorque, float ConnectedToolMaxTorque) 
		{
			// Equal maxima pass; only a backup maximum strictly above the connected tool's maximum
			// fails.
			if (backupToolMaxTorque > ConnectedToolMaxTorque) 
			{
                return RestoreValidations.FAIL;
            } 
			return RestoreValidations.WRITE_ALL;
        }

        public static RestoreValidations ValidateTorqueByUnits(int backupTorqueUnit,float backupTargetTorque,float connectedToolMaxTorque) 
		{
			double convertedTargetTorque = 0;
			// Unit codes 0 to 3 map to Nm, Inlbs, Ftlbs and dNm; any other code leaves the
			// converted target at 0, which gives WRITE_ALL whenever the connected maximum is zero
			// or more.
			switch (backupTorqueUnit) 
			{	
            	case 0:
            		convertedTargetTorque = Util.ConvertTorqueToNm(backupTargetTorque, Util.TorqueUnits.Nm);
            		break;
				case 1:
					convertedTargetTorque = Util.ConvertTorqueToNm(backupTargetTorque, Util.TorqueUnits.Inlbs);
					break; 
				case 2:
					convertedTargetTorque = Util.ConvertTorqueToNm(backupTargetTorque, Util.TorqueUnits.Ftlbs);
					break; 
				case 3:
					convertedTargetTorque = Util.ConvertTorqueToNm(backupTargetTorque, Util.TorqueUnits.dNm);
					break; 
            }

			// For ordinary numbers the else branch is the exact complement of this test, so NONE
			// is reached only when a comparison involves NaN.
			if (convertedTargetTorque > connectedToolMaxTorque) 
			{
				return RestoreValidations.FAIL;
            } 
			else if ((convertedTargetTorque <= connectedToolMaxTorque))
			{
				return RestoreValidations.WRITE_ALL;
            }

			return RestoreValidations.NONE;
        }

        public static RestoreValidations ValidateMacAddress(string backupToolModelNumber,string backupToolMacAddress,string connectedToolMacAddress) 
		{
			// For QXX, a backup MAC equal to the connected MAC (ignoring case) gives FAIL and a
			// different MAC gives WRITE_ALL; QXC and QXN pass without looking at the MAC, and any
			// other model gives NONE.
			if (backupToolModelNumber.Equals(Constants.TOOL_MODEL_QXX ,StringComparison.OrdinalIgnoreCase)) 
			{
				if (backupToolMacAddress.Equals(connectedToolMacAddress, StringComparison.OrdinalIgnoreCase))
				{
                    return RestoreValidations.FAIL;
                } 

					return RestoreValidations.WRITE_ALL;
			}
			else if (backupToolModelNumber.Equals(Constants.TOOL_MODEL_QXC ,StringComparison.OrdinalIgnoreCase)||
			         backupToolModelNumber.Equals(Constants.TOOL_MODEL_QXN, StringComparison.OrdinalIgnoreCase))
			{
				return RestoreValidations.WRITE_ALL;
			}

                return RestoreValidations.NONE;
        }


		public static RestoreValidations ValidateRfsw(string BackupRFSW, string ConnectedToolRFSW)
		{
			// Uses the first character of the third dot-separated field of each version, so
			// "1.2.7" against "1.2.4" gives TX_POWER_INCREMNT. If either string has fewer than
			// three fields, the result is NONE. An empty third field makes Substring throw, and a
			// non-digit character makes Convert.ToInt16 throw FormatException.
			string[] temp1 = BackupRFSW.Split('.');
			string[] temp2 = ConnectedToolRFSW.Split('.');
			if (temp1.Length >= 3 && temp2.Length >= 3)
			{
				string backupRFSW = temp1[2].Substring(0, 1);
				string connectedRFSW = temp2[2].Substring(0, 1);
                if (backupRFSW == connectedRFSW)
                {
                    int dest = Convert.ToInt16(backupRFSW);
                    return RestoreValidations.WRITE_ALL;
                }
                else if (Convert.ToInt16(backupRFSW) > Convert.ToInt16(connectedRFSW))
                {
                    return RestoreValidations.TX_POWER_INCREMNT;
                }
                else
                {
                    return RestoreValidations.TX_POWER_DECREMNT;
                }
			}
            return RestoreValidations.NONE;
		}

		public static RestoreValidations ValidateQXFEature(string BackupQxFeatures, string ConnectedQXFeatures)
		{
			// Exact, case-sensitive match of the whole feature strings.
			if (BackupQxFeatures.Equals(ConnectedQXFeatures))
			{
                return RestoreValidations.WRITE_ALL;
            }
			return RestoreValidations.FAIL;
		}

		public static RestoreValidations ValidateDisplayofTool(string BackupQxFeatures, string ConnectedQXFeatures) 
		{
			// The three tests together fail only when the backup contains "100." and the connected
			// string does not. For example, backup "100.1" with connected "200.1" gives FAIL,
			// while backup "200.1" with connected "100.x" gives WRITE_ALL.
			if (BackupQxFeatures.Contains("100.") && ConnectedQXFeatures.Contains("100.")) 
			{
				return RestoreValidations.WRITE_ALL;
			}
			if (ConnectedQXFeatures.Contains("100.x") && !BackupQxFeatures.Contains("100."))
			{
				return RestoreValidations.WRITE_ALL;
			}
			if (!ConnectedQXFeatures.Contains("100.x") && !BackupQxFeatures.Contains("100.")) 
			{
				return RestoreValidations.WRITE_ALL;
			}
			return RestoreValidations.FAIL;
		}


        public static RestoreValidations ValidateWifiSettings(string BackupToolModel, string ConnectedToolModelNumber)
        {
            // Backups from QXX or QXN restore Wi-Fi onto QXX or QXN tools and skip the Wi-Fi page
            // on QXC, while a QXC backup always skips it. Model names are compared ignoring case,
            // and any other combination, including an unrecognized connected model, gives NONE.
            if (BackupToolModel.Equals(Constants.TOOL_MODEL_QXX, StringComparison.OrdinalIgnoreCase) || BackupToolModel.Equals(Constants.TOOL_MODEL_QXN, StringComparison.OrdinalIgnoreCase))
            {
                if ((ConnectedToolModelNumber.Equals(Constants.TOOL_MODEL_QXX, StringComparison.OrdinalIgnoreCase)) ||
                (ConnectedToolModelNumber.Equals(Constants.TOOL_MODEL_QXN, StringComparison.OrdinalIgnoreCase)))
                {
                    return RestoreValidations.WRITE_ALL;
                }
                else if (ConnectedToolModelNumber.Equals(Constants.TOOL_MODEL_QXC, StringComparison.OrdinalIgnoreCase))
                {
                    return RestoreValidations.SKIP_WIFI_PAGE;
                }
            }
            else if (BackupToolModel.Equals(Constants.TOOL_MODEL_QXC, StringComparison.OrdinalIgnoreCase))
            {
                return RestoreValidations.SKIP_WIFI_PAGE;
            }

            return RestoreValidations.NONE;
        }

	}
}
