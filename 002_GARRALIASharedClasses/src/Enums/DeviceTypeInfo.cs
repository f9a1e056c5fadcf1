/*
 * Works out a device's type and display name from its equipment number, and maps a device type
 * back to its display name. The eqNo constructor hands the number to GetDeviceTypeInfo, which
 * reads the number's leading three decimal digits as a DevicePrefix code. Through
 * InitDeviceTypeInfo it then stores the matching type, prefix and name in the three fields
 * together. The public properties expose the type and the name, and let callers overwrite either
 * one on its own. The static GetDeviceTypeName needs no instance: it works from a DeviceType value
 * and returns an empty string for anything it does not list.
 */
using System;

namespace GARRALIA.SharedClasses.Enums
{

    /// <summary> Class for handling device type information. </summary>
    public class DeviceTypeInfo
    {

        /// <summary>
        /// Family-level type. A plain prefix and its "A" variant both resolve to the same value
        /// here, so this field cannot tell the two apart.
        /// </summary>
        private DeviceType m_deviceType;
        /// <summary>
        /// Exact prefix decoded from the equipment number, which keeps the plain/"A" distinction
        /// that m_deviceType drops. No property in this class exposes it.
        /// </summary>
        private DevicePrefix m_devicePrefix;
        /// <summary>
        /// Display name. MK2 types share the name of their base family, so this string alone does
        /// not identify the type.
        /// </summary>
        private String m_deviceTypeName;

        /// <summary>
        /// Empty state with no equipment number: Undefined type, UNKNOWN prefix and an empty name.
        /// This is the same triple the decoder stores for an unrecognised code.
        /// </summary>
        public DeviceTypeInfo()
        {
            m_deviceType = DeviceType.Undefined;
            m_devicePrefix = DevicePrefix.UNKNOWN;
            m_deviceTypeName = String.Empty;
        }

        /// <summary> Constructor - Takes a device eq-number and assignes the right device type based on the 3 first digits. </summary>
        /// <param name="eqNo">  The equipment number of the device to parse. </param>
        public DeviceTypeInfo(Int64 eqNo)
        {
            // All decoding happens here and the constructor adds nothing else, so an instance
            // built from a number that cannot be decoded ends up with an Undefined type and an
            // empty name.
            GetDeviceTypeInfo(eqNo);
        }


        /// <summary> Takes an equipment number, extracts the device type code that is assinged in the digits 1, 2 and 3 from the left. </summary>
        /// <param name="eqNo">  The equipment number of the device to parse. </param>
        private void GetDeviceTypeInfo(Int64 eqNo)
        {
            // Reset before decoding so that skipping the guarded block below still leaves a
            // defined "no type" result. The prefix is not reset here and is only written when the
            // switch runs.
            m_deviceType = DeviceType.Undefined;
            m_deviceTypeName = String.Empty;
            Int64 deviceTypeCode;
            // Guard: eqNo must be positive and at least three decimal digits long, because
            // Substring(0, 3) throws on a shorter string. Example: eqNo 1234567 gives "1234567",
            // first three characters "123", so deviceTypeCode is 123. eqNo 42 has only two digits,
            // so the block is skipped and the type stays Undefined. For any positive number that
            // passes the length check, TryParse on three digits succeeds.
            if (eqNo > 0 && eqNo.ToString().Length >= 3 && Int64.TryParse(eqNo.ToString().Substring(0, 3), out deviceTypeCode))
            {
                // The three-digit code is cast straight to DevicePrefix, so a match depends on the
                // enum's numeric values equalling the leading digits. A code with no matching
                // member falls through to default.
                switch ((DevicePrefix)deviceTypeCode)
                {
                    // Each case passes the type, the exact prefix and the display name to
                    // InitDeviceTypeInfo, so the three fields are written as one consistent set.
                    case DevicePrefix.GARRALIA270:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA270, DevicePrefix.GARRALIA270, "GARRALIA270");
                            break;
                        }
                    // An "A" prefix is a second code for the same device. It stores the same
                    // DeviceType and name as its plain prefix and differs only in m_devicePrefix.
                    case DevicePrefix.GARRALIA270A:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA270, DevicePrefix.GARRALIA270A, "GARRALIA270");
                            break;
                        }
                    case DevicePrefix.BLOK:
                        {
                            InitDeviceTypeInfo(DeviceType.BLOK, DevicePrefix.BLOK, "BLOK");
                            break;
                        }
                    case DevicePrefix.BLOKA:
                        {
                            InitDeviceTypeInfo(DeviceType.BLOK, DevicePrefix.BLOKA, "BLOK");
                            break;
                        }
                    case DevicePrefix.GARRALIA200:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA200, DevicePrefix.GARRALIA200, "GARRALIA200");
                            break;
                        }
                    case DevicePrefix.GARRALIA200A:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA200, DevicePrefix.GARRALIA200A, "GARRALIA200");
                            break;
                        }
                    case DevicePrefix.KMUS:
                        {
                            InitDeviceTypeInfo(DeviceType.KMUS, DevicePrefix.KMUS, "KMUS");
                            break;
                        }
                    case DevicePrefix.KMUSA:
                        {
                            InitDeviceTypeInfo(DeviceType.KMUS, DevicePrefix.KMUSA, "KMUS");
                            break;
                        }
                    // MK2 prefixes get their own DeviceType but reuse the base family's display
                    // name, so GARRALIA270 and GARRALIA270MK2 both show "GARRALIA270".
                    case DevicePrefix.GARRALIA270MK2:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA270MK2, DevicePrefix.GARRALIA270MK2, "GARRALIA270");
                            break;
                        }
                    case DevicePrefix.GARRALIA270MK2A:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA270MK2, DevicePrefix.GARRALIA270MK2A, "GARRALIA270");
                            break;
                        }
                    case DevicePrefix.KMUSMK2:
                        {
                            InitDeviceTypeInfo(DeviceType.KMUSMK2, DevicePrefix.KMUSMK2, "KMUS");
                            break;
                        }
                    case DevicePrefix.KMUSMK2A:
                        {
                            InitDeviceTypeInfo(DeviceType.KMUSMK2, DevicePrefix.KMUSMK2A, "KMUS");
                            break;
                        }
                    case DevicePrefix.BLOKMK2:
                        {
                            InitDeviceTypeInfo(DeviceType.BLOKMK2, DevicePrefix.BLOKMK2, "BLOK");
                            break;
                        }
                    case DevicePrefix.BLOKMK2A:
                        {
                            InitDeviceTypeInfo(DeviceType.BLOKMK2, DevicePrefix.BLOKMK2A, "BLOK");
                            break;
                        }
                    case DevicePrefix.GARRALIA200MK2:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA200MK2, DevicePrefix.GARRALIA200MK2, "GARRALIA200");
                            break;
                        }
                    case DevicePrefix.GARRALIA200MK2A:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA200MK2, DevicePrefix.GARRALIA200MK2A, "GARRALIA200");
                            break;
                        }
                    // From GARRALIA340 onward, each type has a single prefix with no "A" variant
                    // in this switch.
                    case DevicePrefix.GARRALIA340:
                        {
                            InitDeviceTypeInfo(DeviceType.GARRALIA340, DevicePrefix.GARRALIA340, "GARRALIA340");
                            break;
                        }
                    // The stored name does not follow the enum member's spelling, here "GARRALIA
                    // LUBExpert" for SDTLUBExpert. Code that compares names must use these exact
                    // strings.
                    case DevicePrefix.SDTLUBExpert:
                        {
                            InitDeviceTypeInfo(DeviceType.SDTLUBExpert, DevicePrefix.SDTLUBExpert, "GARRALIA LUBExpert");
                            break;
                        }
                    case DevicePrefix.LUBEChecker:
                        {
                            InitDeviceTypeInfo(DeviceType.LUBEChecker, DevicePrefix.LUBEChecker, "GARRALIA LUBEChecker");
                            break;
                        }
                    case DevicePrefix.LEAKChecker:
                        {
                            InitDeviceTypeInfo(DeviceType.LEAKChecker, DevicePrefix.LEAKChecker, "GARRALIA LEAKChecker");
                            break;
                        }
                    case DevicePrefix.TIGHTChecker:
                        {
                            InitDeviceTypeInfo(DeviceType.TIGHTChecker, DevicePrefix.TIGHTChecker, "GARRALIA TIGHTChecker");
                            break;
                        }
                    case DevicePrefix.TRAPChecker:
                        {
                            InitDeviceTypeInfo(DeviceType.TRAPChecker, DevicePrefix.TRAPChecker, "GARRALIA TRAPChecker");
                            break;
                        }
                    case DevicePrefix.TKSU10:
                        {
                            InitDeviceTypeInfo(DeviceType.TKSU10, DevicePrefix.TKSU10, "TKSU10");
                            break;
                        }
                    case DevicePrefix.TSONIC1:
                        {
                            InitDeviceTypeInfo(DeviceType.TSONIC1, DevicePrefix.TSONIC1, "T-Sonic1");
                            break;
                        }
                    case DevicePrefix.TSONIC9:
                        {
                            InitDeviceTypeInfo(DeviceType.TSONIC9, DevicePrefix.TSONIC9, "T-Sonic9");
                            break;
                        }
                    case DevicePrefix.HATCHecker:
                        {
                            InitDeviceTypeInfo(DeviceType.HATCHecker, DevicePrefix.HATCHecker, "GARRALIA HATCHecker");
                            break;
                        }
                    case DevicePrefix.ULTRAChecker:
                        {
                            InitDeviceTypeInfo(DeviceType.ULTRAChecker, DevicePrefix.ULTRAChecker, "GARRALIA ULTRAChecker");
                            break;
                        }
                    // The prefix member is spelled RapsodyBox while the type member is RAPsodyBox.
                    // Both are used exactly as written.
                    case DevicePrefix.RapsodyBox:
                        {
                            InitDeviceTypeInfo(DeviceType.RAPsodyBox, DevicePrefix.RapsodyBox, "RAPsodyBox");
                            break;
                        }
                    case DevicePrefix.LEAKCheckerDORDANOR:
                        {
                            InitDeviceTypeInfo(DeviceType.LEAKCheckerDORDANOR, DevicePrefix.LEAKCheckerDORDANOR, "GARRALIA LEAKChecker DORDANOR");
                            break;
                        }
                    case DevicePrefix.TSONIC1DORDANOR:
                        {
                            InitDeviceTypeInfo(DeviceType.TSONIC1DORDANOR, DevicePrefix.TSONIC1DORDANOR, "T-Sonic1 DORDANOR");
                            break;
                        }
                    case DevicePrefix.TLGU10:
                        {
                            InitDeviceTypeInfo(DeviceType.TLGU10, DevicePrefix.TLGU10, "TLGU10");
                            break;
                        }
                    // A three-digit code that matches no prefix stores the same
                    // Undefined/UNKNOWN/empty triple as the default constructor. Callers can test
                    // p_DeviceType for Undefined to detect that decoding failed.
                    default:
                        {
                            InitDeviceTypeInfo(DeviceType.Undefined, DevicePrefix.UNKNOWN, String.Empty);
                            break;
                        }
                }
            }
        }

        /// <summary> Property to expose the DeviceType. </summary>
        public DeviceType p_DeviceType
        {
            // The getter returns the decoded family type.
            get { return m_deviceType; }
            // The setter writes only the type. The name and prefix are not updated, so setting
            // this alone can leave them describing a different device.
            set { m_deviceType = value; }
        }

        /// <summary> Property to expose DeviceTypeName. </summary>
        public String p_DeviceTypeName
        {
            get { return m_deviceTypeName; }
            // Setting the name likewise changes nothing else, and no check ties it to the stored
            // type.
            set { m_deviceTypeName = value; }
        }

        /// <summary> Get the Device Type name for a specific display Device Type. </summary>
        /// <param name="deviceType"> Type of the device.</param>
        /// <returns> The Device Type Name. </returns>
        public static String GetDeviceTypeName(DeviceType deviceType)
        {
            // Assigned in every branch, including default, so it is always set by the time it is
            // returned.
            String deviceTypeName;

            // Works without any instance or prefix and mirrors the names the decoder stores, with
            // MK2 types again sharing their base family's name.
            switch (deviceType)
            {
                case DeviceType.GARRALIA270:
                    {
                        deviceTypeName = "GARRALIA270";
                        break;
                    }
                case DeviceType.BLOK:
                    {
                        deviceTypeName = "BLOK";
                        break;
                    }
                case DeviceType.GARRALIA200:
                    {
                        deviceTypeName = "GARRALIA200";
                        break;
                    }
                case DeviceType.KMUS:
                    {
                        deviceTypeName = "KMUS";
                        break;
                    }
                // Distinct enum value, but the same string as GARRALIA270, so the name cannot be
                // turned back into a unique type.
                case DeviceType.GARRALIA270MK2:
                    {
                        deviceTypeName = "GARRALIA270";
                        break;
                    }
                case DeviceType.KMUSMK2:
                    {
                        deviceTypeName = "KMUS";
                        break;
                    }
                case DeviceType.BLOKMK2:
                    {
                        deviceTypeName = "BLOK";
                        break;
                    }
                case DeviceType.GARRALIA200MK2:
                    {
                        deviceTypeName = "GARRALIA200";
                        break;
                    }
                case DeviceType.GARRALIA340:
                    {
                        deviceTypeName = "GARRALIA340";
                        break;
                    }
                case DeviceType.SDTLUBExpert:
                    {
                        deviceTypeName = "GARRALIA LUBExpert";
                        break;
                    }
                case DeviceType.LUBEChecker:
                    {
                        deviceTypeName = "GARRALIA LUBEChecker";
                        break;
                    }
                case DeviceType.LEAKChecker:
                    {
                        deviceTypeName = "GARRALIA LEAKChecker";
                        break;
                    }
                case DeviceType.TIGHTChecker:
                    {
                        deviceTypeName = "GARRALIA TIGHTChecker";
                        break;
                    }
                case DeviceType.TRAPChecker:
                    {
                        deviceTypeName = "GARRALIA TRAPChecker";
                        break;
                    }
                case DeviceType.TKSU10:
                    {
                        deviceTypeName = "TKSU10";
                        break;
                    }
                case DeviceType.TSONIC1:
                    {
                        deviceTypeName = "T-Sonic1";
                        break;
                    }
                case DeviceType.TSONIC9:
                    {
                        deviceTypeName = "T-Sonic9";
                        break;
                    }
                case DeviceType.HATCHecker:
                    {
                        deviceTypeName = "GARRALIA HATCHecker";
                        break;
                    }
                case DeviceType.ULTRAChecker:
                    {
                        deviceTypeName = "GARRALIA ULTRAChecker";
                        break;
                    }
                case DeviceType.RAPsodyBox:
                    {
                        deviceTypeName = "RAPsodyBox";
                        break;
                    }
                case DeviceType.LEAKCheckerDORDANOR:
                    {
                        deviceTypeName = "GARRALIA LEAKChecker DORDANOR";
                        break;
                    }
                case DeviceType.TSONIC1DORDANOR:
                    {
                        deviceTypeName = "T-Sonic1 DORDANOR";
                        break;
                    }
                case DeviceType.TLGU10:
                    {
                        deviceTypeName = "TLGU10";
                        break;
                    }
                // SonaVu and Vigilant have names here but no prefix case in GetDeviceTypeInfo. An
                // instance can only hold these types if p_DeviceType is set directly.
                case DeviceType.SONAVU:
                    {
                        deviceTypeName = "SonaVu";
                        break;
                    }
                case DeviceType.VIGILANT:
                    {
                        deviceTypeName = "Vigilant";
                        break;
                    }
                // Undefined and any unlisted value yield an empty string rather than an exception,
                // matching the empty name stored for numbers that cannot be decoded.
                default:
                    {
                        deviceTypeName = String.Empty;
                        break;
                    }
            }

            // A caller gets an empty string, never null, for types it cannot name.
            return deviceTypeName;
        }

        /// <summary> Initializes the device type information. </summary>
        /// <param name="deviceType">      Type of the device. </param>
        /// <param name="devicePrefix">    The device prefix. </param>
        /// <param name="deviceTypeName">  Name of the device type. </param>
        private void InitDeviceTypeInfo(DeviceType deviceType, DevicePrefix devicePrefix, String deviceTypeName)
        {
            // This is the only place the decoder writes its results. Assigning all three together
            // keeps type, prefix and name in step.
            m_deviceType = deviceType;
            m_devicePrefix = devicePrefix;
            m_deviceTypeName = deviceTypeName;
        }

    }
}
