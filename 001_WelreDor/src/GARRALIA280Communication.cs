/*
 * Drives one measurement device over two channels: JSON commands on a TCP socket, and SSH plus SCP
 * logins for shell commands, process checks and file copies. Most setters and getters build a
 * small JObject and pass it to RunCommand, which opens the socket, sends, waits for a
 * brace-balanced reply and closes again unless a transaction is open; they then parse the reply
 * and report errors through OnServerException. Start and Connect340 probe the device by ping and
 * SSH login, stop the device application when needed and fill the shared m_device340Info.
 * Measurements and file transfers block the caller while worker threads poll progress and a
 * countdown thread races them through pairs of TaskCompletionSource.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FSM.DotNetSSH;
using System.Collections.Generic;
using FSM.DotNetSSH.java.util;
using FSM.DotNetSSH.jsch;
using System.IO;
using System.Text;
using System.Net.NetworkInformation;
using GARRALIA.SharedClasses.Enums;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Helpers;
using System.Globalization;
using System.Xml;

namespace WelreDor
{
    
    /// <summary>
    /// Public operations are blocking: each opens what it needs, waits, and returns a bool or
    /// value, with most failures reported through the events rather than thrown.
    /// </summary>
    public class GARRALIA280Communication
    {
        /// <summary>
        /// Process name checked with pidof by AppRunning. Start(true), Restart and ServerRunning
        /// treat its presence as the JSON server being up, and Garralia280Stop skips stopping the
        /// device app when it is already running.
        /// </summary>
        private const string COMMAND_WELREDOR                  = "welredor";
        /// <summary>
        /// Device-side script run over SSH. reboot and poweroff chain it before their own command
        /// with ";", so the shell runs the next command even if the script fails. Garralia280Stop
        /// runs it alone, followed by a two-second pause.
        /// </summary>
        private const string COMMAND_STOP_APP                       = "/sbin/garralia280stop";

        /// <summary>
        /// Prefix joined with a space and PATH_UPDATE_PACKAGE in UploadAndRunUpdatPackage, so the
        /// uploaded package can be executed.
        /// </summary>
        private const string COMMAND_CHMOD                          = "chmod 777";

        /// <summary>
        /// Remote target of the package upload. The same path is then chmod'ed and run, with " 1"
        /// appended when a forced update is requested.
        /// </summary>
        private const string PATH_UPDATE_PACKAGE                    = "/home/updatePackage.self";

        /// <summary>
        /// Null whenever no socket is open: CloseClient closes and nulls it, and OpenClient creates
        /// a new Socket each time the current one is not connected. Inside a transaction it stays
        /// open across commands.
        /// </summary>
        private Socket FSocketClient;
        private string FHost;
        private int FPort;
        private string FPwd;
        private string FUser;
        /// <summary>
        /// Milliseconds that WaitResponse waits for the first reply byte and for each later
        /// segment. The default constructor sets 10000 and the host constructor 60000.
        /// </summary>
        private UInt32 FServerResponseTimeout;
        /// <summary>
        /// Set by GetMeasure and sent as "record" in startmeasurement. It is doubled for both
        /// WaitTimeout countdowns during a measurement, and those tick once per second, so 30 gives
        /// two 60-second limits.
        /// </summary>
        private UInt32 recording_time = 0;
        private bool accelero_mode = false;
        /// <summary>
        /// Shared completion flag for whichever SCP transfer is running. DownloadFile, UploadFile
        /// and the start callback reset it, the end callback sets it, and WaitForTransfert polls
        /// it.
        /// </summary>
        private bool transfert_ended = false;
        /// <summary>
        /// Results of the last successful GetMeasurement; they keep their previous values when a
        /// measurement fails.
        /// </summary>
        private double rms = 0;
        private double peak = 0;
        private double maxrms = 0;
        private double wave_size = 0;
        /// <summary>
        /// Remote path of the last recorded wave file. It stays empty until a measurement succeeds,
        /// which GetLastWave checks before downloading.
        /// </summary>
        private string server_wave_path = string.Empty;
        /// <summary>
        /// Long-lived JSch session, opened only by InitSshConnection and torn down by Disconnect.
        /// IsDeviceConnected uses its own local session instead.
        /// </summary>
        private Session session = null;
        /// <summary>
        /// While true, OpenClient and CloseClient return without touching the socket, so several
        /// RunCommand calls share one connection. BeginTransaction sets it; EndTransaction, Stop
        /// and Disconnect clear it.
        /// </summary>
        private bool Transaction = false;

        /// <summary>
        /// Callbacks are invoked with ?. everywhere, so any of them may be left unset.
        /// OnServerMessage is often called with an empty Info text after an SSH operation finishes.
        /// </summary>
        public welreDorMessage OnServerMessage;
        public welreDorException OnServerException;
        public welreDorMeasurementProgress OnServerMeasurementProgress;
        public welreDorTransfertProgress OnServerTransfertProgress;
        public welreDorTransfertFile OnServerTransfertFile;

        /// <summary>
        /// Invoked in a tight loop by WaitForDevicePowerOn while the calling thread waits, letting
        /// the caller run its own pending work; when null, the wait just spins.
        /// </summary>
        public DelegateDoEvents delegateDoEvents;

        /// <summary>
        /// True only after Connect340 obtains device info. Failures in Start, setDateTime,
        /// InitGARRALIA340DeviceInfo and Connect340 clear it.
        /// </summary>
        public bool p_GARRALIA340Status { get { return GARRALIA340Status; } }

        /// <summary>
        /// Shared device record. GetDeviceInfo, the XML reader, InitGARRALIA340DeviceInfo and
        /// Connect340 fill it; GetGARRALIA340ServerInfo and GetBluetoothStatus read it. Callers can
        /// replace it through the setter.
        /// </summary>
        private GARRALIA340DeviceInfo m_device340Info;
        public GARRALIA340DeviceInfo p_device340Info { get { return m_device340Info; } set { m_device340Info = value; } }
        private bool GARRALIA340Status = false;

        public double Rms { get { return rms; } }
        public double Peak { get { return peak; } }
        public double Maxrms { get { return maxrms; } }

        public string ServerWavePAth { get { return server_wave_path; } }

        /// <summary>
        /// Keys used by GetGARRALIA340AppsInfoToJSONString when it writes each component version
        /// into a flat JSON string; they are exposed read-only through the properties below.
        /// </summary>
        private string garralia340_lib_tag = "garralia340_lib";
        private string garralia340_server_tag = "garralia340_server";
        private string garralia340_battery_monitor_tag = "garralia340_batterymonitor";
        private string garralia340_screenremoteapp_tag = "garralia340_screenremoteapp";
        private string garralia340_db_tag = "garralia340_db";
        private string garralia340_db_sensor_tag = "garralia340_db_sensor";
        private string garralia340_db_config_tag = "garralia340_db_config";
        private string bluetooth_audio_tag = "bluetooth_audio";
        private string fram_tag = "fram";

        public string GARRALIA340LibTag { get { return garralia340_lib_tag; } }
        public string GARRALIA340ServerTag { get { return garralia340_server_tag; } }
        public string GARRALIA340BatteryMonitorTag { get { return garralia340_battery_monitor_tag; } }
        public string GARRALIA340ScreenRemoteAppTag { get { return garralia340_screenremoteapp_tag; } }
        public string GARRALIA340DBTag { get { return garralia340_db_tag; } }
        public string GARRALIA340DBSensorTag { get { return garralia340_db_sensor_tag; } }
        public string GARRALIA340DBConfigTag { get { return garralia340_db_config_tag; } }
        public string BluetoothAudioTag { get { return bluetooth_audio_tag; } }
        public string FRAMTag { get { return fram_tag; } }

        /// <summary>
        /// Uses the built-in default host and the standard port, takes credentials for the
        /// GARRALIA340 family from Utils, and allows 10 seconds for a socket reply.
        /// </summary>
        public GARRALIA280Communication()
        {
            FHost = "192.168.210.1";
            FPort = 3492;
            FUser = Utils.GetDeviceUser(DeviceFamilyType.GARRALIA340);
            FPwd = Utils.GetDevicePwd(DeviceFamilyType.GARRALIA340);
            FServerResponseTimeout = 10000;

            session = null;

            Transaction = false;

            m_device340Info = new GARRALIA340DeviceInfo();
        }

        /// <summary>
        /// Same setup for a given host, with a 60-second reply limit. The host must be an IP
        /// address literal for the socket channel, because OpenClient builds its endpoint with
        /// IPAddress.Parse; anything else raises FormatException there, which is reported and
        /// leaves the client unconnected.
        /// </summary>
        public GARRALIA280Communication(string host)
        {
            FHost = host;
            FPort = 3492;
            FPwd = Utils.GetDevicePwd(DeviceFamilyType.GARRALIA340);
            FUser = Utils.GetDeviceUser(DeviceFamilyType.GARRALIA340);
            FServerResponseTimeout = 60000;

            session = null;

            Transaction = false;

            m_device340Info = new GARRALIA340DeviceInfo();
        }

        /// <summary>
        /// Does nothing unless IsDeviceConnected succeeds. It then logs in over SSH separately and
        /// runs the stop script and reboot in one command line. Errors surface through
        /// OnServerException; nothing is returned.
        /// </summary>
        public void reboot()
        {
            if (IsDeviceConnected())
            {
                SshExec sshExec = new SshExec(FHost, FUser, FPwd);

                try
                {
                    sshExec.Connect();
                    if (sshExec.Connected)
                    {
                        OnServerMessage?.Invoke("Reboot GARRALIA340...", LogLevel.Info);

                        string stdOut = string.Empty, errOut = string.Empty;
                        sshExec.RunCommand(COMMAND_STOP_APP + ";" + "reboot", ref stdOut, ref errOut);
                        // Half-second pause before closing, so the command gets time on the device
                        // before the session drops.
                        Thread.Sleep(500);

                        sshExec.Close();
                    }
                }
                catch (Exception ex)
                {
                    OnServerException?.Invoke(ex.Message);
                }
                finally
                {
                    // Runs after both success and failure, so the SSH session is closed even when
                    // Connect or RunCommand throws. On success, the earlier Close in the try block
                    // makes this a second call.
                    sshExec.Close();
                    OnServerMessage?.Invoke(string.Empty, LogLevel.Info);
                }
            }
        }

        /// <summary>
        /// Same sequence as reboot but ends with /sbin/poweroff. It is skipped silently when the
        /// device does not answer ping and SSH.
        /// </summary>
        public void poweroff()
        {
            if (IsDeviceConnected())
            {
                SshExec sshExec = new SshExec(FHost, FUser, FPwd);

                try
                {
                    sshExec.Connect();
                    if (sshExec.Connected)
                    {
                        OnServerMessage?.Invoke("Poweroff GARRALIA340...", LogLevel.Info);

                        string stdOut = string.Empty, errOut = string.Empty;
                        sshExec.RunCommand(COMMAND_STOP_APP + ";" + "/sbin/poweroff", ref stdOut, ref errOut);
                        Thread.Sleep(500);

                        sshExec.Close();
                    }
                }
                catch (Exception ex)
                {
                    OnServerException?.Invoke(ex.Message);
                }
                finally
                {
                    sshExec.Close();
                    OnServerMessage?.Invoke(string.Empty, LogLevel.Info);
                }
            }
        }

        /// <summary>
        /// Sends {"hello": ""} and succeeds when the reply object has a "hello" key at all,
        /// whatever its value. An empty reply, from no connection or a timeout, makes JObject.Parse
        /// throw; that is reported and yields false.
        /// </summary>
        public bool hello()
        {
            JObject cmd = new JObject();
            cmd["hello"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            try
            {
                JToken jtoken;
                JObject response = JObject.Parse(json);
                if (response.TryGetValue("hello", out jtoken))
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Sets the clock only for new enough library versions. System.Version needs at least
        /// major.minor, or it throws to the caller. Major and minor are joined as decimal text and
        /// compared with 12: "1.3" gives 13 and sets the time, "1.2" gives 12 and does not, and
        /// "0.20" gives 20 and does. An empty string returns false without sending a command.
        /// </summary>
        public bool setDateTime(string libversion)
        {
            if(libversion.Length > 0)
            {
                Version version = new Version(libversion);
                if (Int32.Parse(string.Format("{0}{1}", version.Major, version.Minor)) > 12)
                    return setDateTime();
            }

            return false;
        }

        /// <summary>
        /// Sends the local date as ddMMyy, the time as HHmmss and time zone "0" in one object;
        /// success needs both setdate and settime to come back as 1. A JsonReaderException, such as
        /// from an empty reply, returns false silently. Other exceptions also clear
        /// GARRALIA340Status and are reported.
        /// </summary>
        public bool setDateTime()
        {
            JObject cmd = new JObject();
            cmd["setdate"] = DateTime.Now.ToString("ddMMyy");
            cmd["settime"] = DateTime.Now.ToString("HHmmss");
            cmd["settimezone"] = "0";

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["setdate"]) == 1 && Convert.ToByte(response["settime"]) == 1)
                    return true;
            }
            catch (JsonReaderException)
            { }
            catch (Exception e)
            {
                GARRALIA340Status = false;
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Sends the zone as an integer; true only when "settimezone" in the reply is 1. Unparsable
        /// replies return false without a report.
        /// </summary>
        public bool setTimeZone(int timezone)
        {
            JObject cmd = new JObject();
            cmd["settimezone"] = timezone;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["settimezone"]) == 1)
                    return true;
            }
            catch (JsonReaderException)
            { }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Sends all five settings in a single object but checks only channel, filter and
        /// samplerate against the reply; amp and mixer are not compared. A key missing from the
        /// reply converts to 0 through Convert.
        /// </summary>
        public bool setParam(int channel, int amp, int filter, int mixer, int samplerate)
        {
            JObject cmd = new JObject();
            cmd["setchannel"] = channel;
            cmd["setamp"] = amp;
            cmd["setfilter"] = filter;
            cmd["setmixer"] = mixer;
            cmd["setsamplerate"] = samplerate;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if ((Convert.ToByte(response["channel"]) == channel) &&
                    (Convert.ToInt16(response["filter"]) == filter) &&
                    (Convert.ToUInt32(response["samplerate"]) == samplerate))
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Pattern shared by the single setters below: one key is sent, and the same setting, read
        /// back under its short name, must equal the requested value. Convert.ToByte throws
        /// OverflowException for reply values outside 0–255; that is reported and gives false.
        /// </summary>
        public bool setChannel(int channel)
        {
            JObject cmd = new JObject();
            cmd["setchannel"] = channel;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if ((Convert.ToByte(response["channel"]) == channel))
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// The filter is read back as a byte here but as Int16 in setParam, so only 0–255 can
        /// confirm success through this method.
        /// </summary>
        public bool setFilter(int filter)
        {
            JObject cmd = new JObject();
            cmd["setfilter"] = filter;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if ((Convert.ToByte(response["filter"]) == filter))
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// The mixer frequency is compared as Int32, so values beyond byte range can be confirmed.
        /// </summary>
        public bool setMixer(int frequency)
        {
            JObject cmd = new JObject();
            cmd["setmixer"] = frequency;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if ((Convert.ToInt32(response["mixer"]) == frequency))
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// The reply's "amplification" must equal amp minus pre_amp; for example, amp 40 and
        /// pre_amp 20 expect 20. Because it is read as a byte, only differences from 0 to 255 can
        /// succeed.
        /// </summary>
        public bool setAmplification(int amp, int pre_amp)
        {
            JObject cmd = new JObject();
            cmd["setamplification"] = amp;
            cmd["setpreamp"] = pre_amp;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["amplification"]) == (amp - pre_amp))
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }


            return false;
        }

        /// <summary>
        /// Channel-specific form: the three values are nested under "setamplificationparam". The
        /// reply is still checked at top level, with the same amp-minus-pre_amp rule as the
        /// two-argument overload.
        /// </summary>
        public bool setAmplification(int channel, int amp, int pre_amp)
        {
            JObject oAmplification = new JObject();
            oAmplification["amplification"] = amp;
            oAmplification["preamp"] = pre_amp;
            oAmplification["channel"] = channel;

            JObject cmd = new JObject();
            cmd.Add("setamplificationparam", oAmplification);

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["amplification"]) == (amp - pre_amp))
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }


            return false;
        }

        /// <summary>
        /// The reply is read as UInt32 and compared with the int argument after C# widens both to
        /// long, so a negative samplerate never matches.
        /// </summary>
        public bool setSamplerate(int samplerate)
        {
            JObject cmd = new JObject();
            cmd["setsamplerate"] = samplerate;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if ((Convert.ToUInt32(response["samplerate"]) == samplerate))
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Unlike the numeric setters, the result is the reply's "status" flag itself, and a
        /// missing key reads as false. setAD2PPower and setBLEPower below follow the same pattern.
        /// </summary>
        public bool setAccPower(bool value)
        {
            JObject cmd = new JObject();
            cmd["setaccpower"] = value;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                return Convert.ToBoolean(response["status"]);
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Same request shape with "setad2ppower"; the boolean is serialized as JSON true or false.
        /// </summary>
        public bool setAD2PPower(bool value)
        {
            JObject cmd = new JObject();
            cmd["setad2ppower"] = value;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                return Convert.ToBoolean(response["status"]);
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Same request shape with "setblepower"; it returns the device's status flag as given.
        /// </summary>
        public bool setBLEPower(bool value)
        {
            JObject cmd = new JObject();
            cmd["setblepower"] = value;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                return Convert.ToBoolean(response["status"]);
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Only positive PCB, equipment and batch numbers go into the request, and batch month and
        /// year are sent only together with a positive batch number. The calibration flag (1/0) and
        /// date are always included. Success is a "setdeviceinfo" value of 1.
        /// </summary>
        public bool UpdateExtranetInfo(GARRALIA340DeviceInfo device)
        {
            JObject cmd = new JObject();
            JObject arg = new JObject();

            if (device.p_PcbNr > 0)
                arg.Add("pcbnr", device.p_PcbNr);

            if (device.p_EquipmentNr > 0)
                arg.Add("eqnr", device.p_EquipmentNr);

            if (device.p_BatchNr > 0)
            {
                arg.Add("batchnr", device.p_BatchNr);
                arg.Add("batchmonth", device.p_BatchMonth);
                arg.Add("batchyear", device.p_BatchYear);
            }

            arg.Add("calibrated", (device.p_Calibrated ? 1 : 0));
            // Written as yyyy-MM-dd, whereas GetDeviceInfo parses the returned date with
            // dd/MM/yyyy.
            arg.Add("calibratedate", device.p_CalibratedOn.ToString("yyyy-MM-dd"));

            cmd.Add("setdeviceinfo", arg);

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["setdeviceinfo"]) == 1)
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Sends 1 or 0. A reply value of 1 means the request was accepted, for enabling and
        /// disabling alike.
        /// </summary>
        public bool EnableBluetooth(bool value)
        {
            JObject cmd = new JObject();
            cmd.Add("enablebluetooth", (value ? 1 : 0));

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["enablebluetooth"]) == 1)
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Refreshes the whole shared m_device340Info through GetDeviceInfo, then reads one field.
        /// GetDeviceInfo sets the flag to 1 when the FRAM version is 0, so such devices report
        /// enabled here.
        /// </summary>
        public bool GetBluetoothStatus()
        {
            if (!GetDeviceInfo(ref m_device340Info))
                return false;

            return m_device340Info.p_Is_bluetooth_enabled == 1;
        }

        /// <summary>
        /// Marks the device calibrated with today's date, using the same setdeviceinfo request as
        /// UpdateExtranetInfo but without serial fields. The command is also echoed to the console.
        /// </summary>
        public bool Calibrate()
        {
            JObject cmd = new JObject();
            JObject arg = new JObject();
            arg.Add("calibrated",   1);
            arg.Add("calibratedate", DateTime.Today.ToString("yyyy-MM-dd"));

            cmd.Add("setdeviceinfo", arg);

            System.Console.WriteLine(cmd.ToString());
            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["setdeviceinfo"]) == 1)
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Clears calibration and sends DateTime.FromBinary(0) as the date, which formats as
        /// 0001-01-01.
        /// </summary>
        public bool Uncalibrate()
        {
            JObject cmd = new JObject();
            JObject arg = new JObject();
            arg.Add("calibrated", 0);
            arg.Add("calibratedate", DateTime.FromBinary(0).ToString("yyyy-MM-dd"));

            cmd.Add("setdeviceinfo", arg);

            System.Console.WriteLine(cmd.ToString());
            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["setdeviceinfo"]) == 1)
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// The flag picks the main or the sensor database query. It returns 0 both when the device
        /// reports no version and when the request fails, so 0 cannot tell the two apart.
        /// </summary>
        public int getDBVersion(bool sensor_db)
        {
            int version = 0;

            JObject cmd = new JObject();

            if(!sensor_db)
                cmd["getdbversion"] = string.Empty;
            else
                cmd["getsensordbversion"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                version = Convert.ToInt16(response["version"]); 
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return version;
        }

        private string GetAllUsersPublicFolder()
        {
            return General.GetAllUsersPublicFolder();
        }

        /// <summary>
        /// Fetches a log file over SCP into the public folder and splits its text on '#'. Exactly
        /// two parts are expected, and the second is returned as is: "pkg#1.2.3" gives "1.2.3",
        /// including any trailing newline. Any other shape, a failed download or an exception gives
        /// "0.0.0".
        /// </summary>
        public string GetDeviceUpdatePackageVersion()
        {
            try
            {
                string localtempfile = Path.Combine(GetAllUsersPublicFolder(), "updatePackageVersion.log");

                if(DownloadFile("/var/garralia280info/Log/updatePackageVersion.log", localtempfile))
                {
                    string[] info = File.ReadAllText(localtempfile).Split(new char[] { '#' });
                    if (info.Length == 2)
                    {
                        return info[1];
                    }
                }

            }
            catch(Exception)
            { }

            return "0.0.0";
        }

        /// <summary>
        /// Reads component versions from a downloaded XML description into the shared
        /// m_device340Info and returns that same instance. XmlResolver is null, so Load fetches no
        /// external resources. Missing nodes leave fields unchanged, except FramVersion and
        /// BluetoothVersion, which fall back to 0 and "0". A node present without the expected
        /// attribute throws NullReferenceException to the caller.
        /// </summary>
        public GARRALIA340DeviceInfo GetGARRALIA340AppVersion(string xmlFile)
        {
            XmlDocument myXml = new XmlDocument();
            myXml.XmlResolver = null;

            myXml.Load(xmlFile);

            XmlNode node = myXml.SelectSingleNode("/Device/Information/InfoVersion");
            int version = 0;
            // An InfoVersion node whose value is not an integer also yields 0.
            if (node != null && !Int32.TryParse(node.Attributes["Value"].Value, out version))
                version = 0;

            m_device340Info.p_FramVersion = version;

            // Apps are matched by their name attribute, and each node found supplies its version
            // attribute text unchanged.
            node = myXml.SelectSingleNode("/Device/Apps/App[@name='garralia280']");
            if(node != null)
                m_device340Info.p_FirmwareVersionAsString = node.Attributes["version"].Value;

            node = myXml.SelectSingleNode("/Device/Information/BluetoothVersion");
            if (node != null)
                m_device340Info.p_BluetoothVersion = node.Attributes["Value"].Value;
            else
                m_device340Info.p_BluetoothVersion = "0";

            node = myXml.SelectSingleNode("/Device/Apps/App[@name='libsdt']");
            if (node != null)
                m_device340Info.p_Libsdt_version = node.Attributes["version"].Value;

            node = myXml.SelectSingleNode("/Device/Apps/App[@name='garralia280BatteryMonitor']");
            if (node != null)
                m_device340Info.p_Garralia280BatteryMonitor_version = node.Attributes["version"].Value;

            node = myXml.SelectSingleNode("/Device/Apps/App[@name='screenremoteapp']");
            if (node != null)
                m_device340Info.p_Screenreamoteapp_version = node.Attributes["version"].Value;

            node = myXml.SelectSingleNode("/Device/Apps/App[@name='welredor']");
            if (node != null)
                m_device340Info.p_Welredor_version = node.Attributes["version"].Value;

            node = myXml.SelectSingleNode("/Device/Apps/App[@name='db_garralia280']");
            if (node != null)
                m_device340Info.p_Garralia280_db_version = node.Attributes["version"].Value;

            node = myXml.SelectSingleNode("/Device/Apps/App[@name='db_garralia280_sensor']");
            if (node != null)
                m_device340Info.p_Garralia280sensor_db_version = node.Attributes["version"].Value;

            node = myXml.SelectSingleNode("/Device/Apps/App[@name='db_garralia280_config']");
            if (node != null)
                m_device340Info.p_Garralia280config_db_version = node.Attributes["version"].Value;

            // This triggers a second SCP download, for the update package version.
            m_device340Info.p_UpdatePackageVersionAsString = GetDeviceUpdatePackageVersion();

            return m_device340Info;

        }

        /// <summary>
        /// Downloads the XML first. When that fails, a new empty GARRALIA340DeviceInfo is returned
        /// instead of the shared one.
        /// </summary>
        public GARRALIA340DeviceInfo GetGARRALIA340AppVersion()
        {
            string tempfolder = GetAllUsersPublicFolder();
            
            string localtempfile = Path.Combine(tempfolder, "sdtappInfo.xml");

            if (DownloadFile("/var/garralia280info/sdtappInfo.xml", localtempfile))
                return GetGARRALIA340AppVersion(localtempfile);

            return new GARRALIA340DeviceInfo();
        }

        /// <summary>
        /// Asks the device for hardware identity and versions and writes them into the caller's
        /// object. Keys missing from the reply become 0 or empty through Convert. Any exception,
        /// including one from an empty reply, is swallowed and gives false without an
        /// OnServerException report.
        /// </summary>
        public bool GetDeviceInfo(ref GARRALIA340DeviceInfo device)
        {
            JObject cmd = new JObject();
            cmd["getdeviceinfo"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            // Half-second pause after the reply arrives, before any fields are written.
            Thread.Sleep(500);
            try
            {
                JObject response = JObject.Parse(json);

                device.p_KernelVersionNo = Convert.ToInt32(response["kernel"]);
                device.p_FpgaVersionNo = Convert.ToInt32(response["fpga"]);
                device.p_UbootVersionNo = Convert.ToInt32(response["uboot"]);
                device.p_PcbIssue = Convert.ToInt32(response["pcbissue"]);
                device.p_PcbNr = Convert.ToInt32(response["pcbnr"]);
                device.p_EquipmentNr = Convert.ToInt32(response["eqnr"]);
                device.p_PcbSerialId = Convert.ToString(response["serialnr"]);
                device.p_BatchNr = Convert.ToByte(response["batchnr"]);
                device.p_BatchMonth = Convert.ToByte(response["batchmonth"]);
                device.p_BatchYear = Convert.ToByte(response["batchyear"]);
                device.p_Mac_address = Convert.ToString(response["mac"]);
                device.p_Calibrated = Convert.ToBoolean(response["calibrated"]);
                DateTime date;
                // The date must be exactly dd/MM/yyyy in invariant culture. Anything else,
                // including a missing key, stores DateTime.MinValue.
                if (!DateTime.TryParseExact(Convert.ToString(response["calibratedate"]), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    device.p_CalibratedOn = DateTime.MinValue;
                else
                    device.p_CalibratedOn = date;
                device.p_BluetoothVersion = Convert.ToString(response["bluetooth"]);
                
                device.p_Timezone =Convert.ToInt32(response["time_zone"]);
                // Only the first of the 16 mode slots is derived, and it is true only when option1
                // is exactly 1; the other slots stay false.
                device.p_GARRALIA340Mode = new bool[16];
                int garralia340mode = Convert.ToInt32(response["option1"]);
                device.p_GARRALIA340Mode[0] = (garralia340mode == 1);

                JToken jstoken;

                if (response.TryGetValue("framversion", out jstoken))
                    device.p_FramVersion = Convert.ToInt32(response["framversion"]); 
                else 
                    device.p_FramVersion = 0;

                // Bluetooth flag rule: a FRAM version of 0, which includes a reply without
                // framversion, counts as enabled. Otherwise the reply's bluetoothenabled value is
                // used, or 0 when it is absent.
                if(device.p_FramVersion == 0)
                    device.p_Is_bluetooth_enabled = 1;
                else if (response.TryGetValue("bluetoothenabled", out jstoken))
                    device.p_Is_bluetooth_enabled = Convert.ToInt32(response["bluetoothenabled"]);
                else
                    device.p_Is_bluetooth_enabled = 0;

                // Newer replies carry the app versions directly. Without a "firmware" key they
                // come from the XML file instead, and the ref argument is replaced by that result:
                // the shared m_device340Info after a good download, or a new empty object after a
                // failed one. The caller's variable then refers to that object rather than to the
                // one filled above.
                if(response.TryGetValue("firmware", out jstoken))
                {
                    device.p_FirmwareVersionAsString = Convert.ToString(response["firmware"]);
                    device.p_Libsdt_version = Convert.ToString(response["libsdt"]);
                    device.p_Welredor_version = Convert.ToString(response["welredor"]);
                    device.p_Garralia280BatteryMonitor_version = Convert.ToString(response["garralia280BatteryMonitor"]);
                    device.p_Screenreamoteapp_version = Convert.ToString(response["screenremoteapp"]);
                    device.p_Garralia280_db_version = Convert.ToString(response["db_garralia280"]);
                    device.p_Garralia280sensor_db_version = Convert.ToString(response["db_garralia280_sensor"]);
                    device.p_Garralia280config_db_version = Convert.ToString(response["db_garralia280_config"]);
                    device.p_UpdatePackageVersionAsString = Convert.ToString(response["updatepackage_version"]);
                }
                else
                {
                    device = GetGARRALIA340AppVersion();
                }

                return true;
            }
            catch (Exception )
            {
            }

            return false;
        }

        /// <summary>
        /// Resets the plugged and running flags, then probes with Start(false). Reachable means
        /// plugged; a successful GetDeviceInfo then means running and fills the apps version JSON.
        /// This method only ever clears GARRALIA340Status and never sets it.
        /// </summary>
        public GARRALIA340DeviceInfo InitGARRALIA340DeviceInfo()
        {
            m_device340Info.p_ServerIsRunning = false;
            m_device340Info.p_GARRALIA340IsPlugged = false;

            if (Start(false))
            {
                m_device340Info.p_GARRALIA340IsPlugged = true;
                if (GetDeviceInfo(ref m_device340Info))
                {
                    m_device340Info.p_ServerIsRunning = true;
                    m_device340Info.p_DeviceAppsVersionNo = GetGARRALIA340AppsInfoToJSONString(m_device340Info);
                }
                else
                    GARRALIA340Status = false;
            }

            return m_device340Info;
        }

        /// <summary>
        /// Floats are formatted with '.' as the decimal separator whatever the current culture,
        /// then comma-joined per channel, so {1.5, 2} becomes "1.5,2". Both lists go as strings,
        /// with comp_id and type "default", under "setcompensation"; a reply value of 1 means
        /// success.
        /// </summary>
        public bool SetCompensation(int comp_id, float[] black_values, float[] red_values)
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            var black = Array.ConvertAll(black_values, v => Convert.ToString(v, nfi));
            var red = Array.ConvertAll(red_values, v => Convert.ToString(v, nfi));
            
            string black_comp = string.Join(",", black);
            string red_comp = string.Join(",", red);

            JObject oCompensation = new JObject();
            oCompensation["comp_id"] = comp_id;
            oCompensation["type"] = "default";
            oCompensation["black_channel"] = black_comp;
            oCompensation["red_channel"] = red_comp;

            JObject cmd = new JObject();
            cmd["setcompensation"] = oCompensation;

            System.Console.WriteLine("setCompensation cmd: " + cmd.ToString());

            string json = RunCommand(cmd.ToString());

            System.Console.WriteLine("setCompensation response: " + json);

            try
            {
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["setcompensation"]) == 1)
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Each flag becomes 1 or 0 in a JSON array, so {true, false} is sent as
        /// {"setdeviceoptions":{"options":[1,0]}}. Success is a reply value of 1 under the same
        /// key.
        /// </summary>
        public bool SetDeviceMode(bool[] options)
        {
            JArray oOptions = new JArray();

            foreach (bool opt in options)
            {
                oOptions.Add(opt ? 1 : 0);
            }

            JObject oSetDeviceMode = new JObject();
            oSetDeviceMode["setdeviceoptions"] = JObject.FromObject(new { options = oOptions });

            System.Console.WriteLine("setdeviceoptions cmd: " + oSetDeviceMode.ToString());

            string sResponse = RunCommand(oSetDeviceMode.ToString());

            System.Console.WriteLine("setdeviceoptions response: " + sResponse);

            try
            {
                JObject response = JObject.Parse(sResponse);

                if (Convert.ToByte(response["setdeviceoptions"]) == 1)
                    return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// The request key is "getcompenstion", spelled as written. The reply needs status "OK",
        /// and each channel's comma list is parsed in invariant culture into the caller's arrays in
        /// order. The arrays must be at least as long as the lists; otherwise
        /// IndexOutOfRangeException ends the call with false after the earlier slots were already
        /// overwritten. An empty list fails float.Parse the same way.
        /// </summary>
        public bool GetCompensation(int comp_id, ref float[] black_values, ref float[] red_values)
        {
            JObject cmd = new JObject();
            cmd["getcompenstion"] = comp_id;

            System.Console.WriteLine("getcompensation cmd: " + cmd.ToString());

            string json = RunCommand(cmd.ToString());

            try
            {
                System.Console.WriteLine("getcompensation response: " + json);

                JObject response = JObject.Parse(json);

                if (Convert.ToString(response["status"]).CompareTo("OK") == 0)
                {
                    int i = 0;
                    string[] black_arg = Convert.ToString(response["blackchannel"]).Split(',');

                    foreach (string v in black_arg)
                    {
                        black_values[i] = float.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
                        i++;
                    }

                    System.Console.WriteLine();

                    i = 0;
                    string[] red_arg = Convert.ToString(response["redchannel"]).Split(',');

                    foreach (string v in red_arg)
                    {
                        red_values[i] = float.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
                        i++;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Same reply rule as the setters, but errors go only to the console, not to
        /// OnServerException.
        /// </summary>
        public bool ResetCompensation()
        {
            JObject cmd = new JObject();
            cmd["resetcompensation"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                return (Convert.ToByte(response["resetcompensation"]) == 1);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return false;
        }
        
        /// <summary>
        /// Success only needs the reply to parse and "setfpgacompensation" to convert to float. The
        /// value is not compared with the request, and a missing key converts to 0.
        /// </summary>
        public bool SetFPGACompensation(float fpga_comp)
        {
            JObject cmd = new JObject();
            cmd["setfpgacompensation"] = fpga_comp;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                float value = Convert.ToSingle(response["setfpgacompensation"]);

                return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// -1 marks "no value": it is preset so that failures leave it in place, and a reply of -1
        /// returns false. A missing key converts to 0, not -1, and so returns true.
        /// </summary>
        public bool GetFPGACompensation(ref float fpga_comp)
        {
            fpga_comp = -1.0f;

            JObject cmd = new JObject();
            cmd["getfpgacompensation"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                fpga_comp = Convert.ToSingle(response["getfpgacompensation"]);

                return (fpga_comp != -1.0f);
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }
        
        /// <summary>
        /// Writes the RMS value, then casts the reply's "status" byte to rmsIndicator. If the
        /// second conversion throws, rms is already written while false is returned.
        /// </summary>
        public bool GetRms(ref float rms, ref rmsIndicator indicator)
        {
            JObject cmd = new JObject();
            cmd["getrms"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                rms = Convert.ToSingle(response["rms"]);
                indicator = (rmsIndicator)Convert.ToByte(response["status"]);

                return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns 0 on any failure and reports it only to the console, so a failed read and a true
        /// 0 look the same. GetTemperature below follows the same rule.
        /// </summary>
        public float GetRPMTest()
        {
            float rpm = 0;

            JObject cmd = new JObject();
            cmd["rpmtest"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                rpm = Convert.ToSingle(response["rpm"]);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return rpm;
        }

        public float GetTemperature()
        {
            float temperature = 0;

            JObject cmd = new JObject();
            cmd["gettemperature"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                temperature = Convert.ToSingle(response["temperature"]);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return temperature;
        }
        
        /// <summary>
        /// Polls GetRms count times, one second apart, and averages only the successful reads:
        /// values 1.0 and 2.0 plus one failure give 1.5. With no success, or a count of 0 or less,
        /// it returns 0. Each value read is printed whether counted or not, and the call takes
        /// about count seconds.
        /// </summary>
        public float GetRmsAverage(int count)
        {
            float rms = 0;
            int nb_rms = 0;

            try
            {
                for (int i = 1; i <= count; i++)
                {
                    float out_rms = 0;
                    rmsIndicator indicator = new rmsIndicator();
                    if (GetRms(ref out_rms, ref indicator))
                    {
                        rms += out_rms;

                        nb_rms++;
                    }
                    Console.Write(String.Format("{0:N3} ",out_rms));
                    Thread.Sleep(1000);
                }
                Console.WriteLine();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error in getRmsAverage: " + e.Message);
            }

            if (nb_rms > 0)
                return rms / nb_rms;
            else
                return rms;
        }

        /// <summary>
        /// A JsonReaderException, which an empty reply produces, returns false silently; other
        /// errors are reported.
        /// </summary>
        public bool GetResistor(int channel, ref float resistor)
        {
            JObject cmd = new JObject();
            cmd["getresistor"] = channel;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                resistor = Convert.ToSingle(response["resistor"]);

                return true;

            }
            catch (JsonReaderException) { }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// The reply's "id" is converted through Int16, so it must fit in -32768..32767; otherwise
        /// the exception yields false.
        /// </summary>
        public bool GetSensorId(int channel, ref int id)
        {
            JObject cmd = new JObject();
            cmd["getsensorid"] = channel;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                id = Convert.ToInt16(response["id"]);

                return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Fills the caller's BatteryInfo field by field. If a conversion throws midway, the fields
        /// already assigned keep their new values while false is returned.
        /// </summary>
        public bool GetBatteryInfo(ref BatteryInfo battery_info)
        {
            JObject cmd = new JObject();
            cmd["getbatteryinfo"] = string.Empty;

            string json = RunCommand(cmd.ToString());

            try
            {
                JObject response = JObject.Parse(json);

                battery_info.serial = Convert.ToInt32(response["serial"]);
                battery_info.capacity = Convert.ToInt16(response["capacity"]);
    	        battery_info.status = Convert.ToInt16(response["status"]);
                battery_info.level = Convert.ToInt16(response["level"]);
                battery_info.voltage = Convert.ToSingle(response["voltage"]);
                battery_info.current = Convert.ToSingle(response["current"]);
                battery_info.temperature = Convert.ToSingle(response["temperature"]);

                return true;
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Stores the recording time and mode in fields read by StartMeasurement and its worker
        /// threads, then runs the whole measurement synchronously and logs the outcome.
        /// </summary>
        public bool GetMeasure(UInt32 recording_time, bool accelero)
        {
            this.recording_time = recording_time;
            this.accelero_mode = accelero;

            Console.WriteLine("GetMeasure1");

            bool is_ok = StartMeasurement();

            Console.WriteLine("GetMeasure2");

            if (is_ok)
                OnServerMessage?.Invoke("Measurement finish successfully", LogLevel.Verbose);
            else
                OnServerMessage?.Invoke("Measurement failed", LogLevel.Warning);

            return is_ok;
        }

        /// <summary>
        /// Runs the mount script's stop, partition and start steps in one SSH command, whose exit
        /// code is overwritten by the next step. After a one-second pause, ls on the marker log
        /// decides whether the card is mounted, and the database copy runs only then. The result is
        /// the exit code of the last command run, so with copying off a found marker gives true.
        /// </summary>
        public bool FormatSDCard(bool copy_garralia280db)
        {
            bool result = false;
            
            SshExec sshConnection = new SshExec(FHost, FUser, FPwd);

            try
            {
                sshConnection.Connect();
                if (sshConnection.Connected)
                {
                    string stdOut = string.Empty, errOut = string.Empty;
                    
                    int ret = sshConnection.RunCommand("/etc/init.d/S02SDcardMount stop; /etc/init.d/S02SDcardMount partition; /etc/init.d/S02SDcardMount start", ref stdOut, ref errOut);
                    System.Threading.Thread.Sleep(1000);
                    
                    ret = sshConnection.RunCommand("ls /mnt/media/card/records/garralia340CardMounted.log", ref stdOut, ref errOut);
                    
                    if (copy_garralia280db && ret == 0)
                        ret = sshConnection.RunCommand("cp /var/garralia280info/garralia280.db /mnt/media/card/records/", ref stdOut, ref errOut);

                    result = (ret == 0);

                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                sshConnection.Close();
            }

            return result;
        }
        
        /// <summary>
        /// du -s prints a count, a tab and then the path, and the count is divided by 1024: 2048
        /// followed by a tab gives 2.0. The value stays 0 and the result false when du fails or the
        /// output has no tab. With no finally block, both paths close the session explicitly.
        /// </summary>
        public bool GetRecordSize(ref double used_size)
        {
            bool result = false;

            used_size = 0;

            SshExec sshConnection = new SshExec(FHost, FUser, FPwd);

            try
            {
                sshConnection.Connect();
                if (sshConnection.Connected)
                {
                    string stdOut = string.Empty, errOut = string.Empty;

                    int ret = sshConnection.RunCommand("du -s /mnt/media/card/records", ref stdOut, ref errOut);
                    if (ret != 0)
                        OnServerException?.Invoke(errOut);
                    else
                    {
                        string[] args = stdOut.Split(new char[] { '\t' });
                        if (args.Length > 1)
                        {
                            used_size = Convert.ToDouble(args[0]) / 1024;
                            result = true;
                        }

                    }

                    sshConnection.Close();
                }

            }
            catch (Exception ex)
            {
                sshConnection.Close();
                OnServerException?.Invoke(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Lists the wave files over SSH, then downloads each one, plus the database, over separate
        /// SCP connections. total counts the waves plus one for the database, and the progress
        /// index advances only on success: three waves give total 4 and, if all succeed, the
        /// database is announced as 4. The result is true only when every wave and the database
        /// arrive; when the listing fails, the database download alone decides.
        /// </summary>
        public bool BackupRecordFolder(string to_folder)
        {
            bool result = false;

            SshExec sshConnection = new SshExec(FHost, FUser, FPwd);

            try
            {
                sshConnection.Connect();

                if (sshConnection.Connected)
                {
                    string stdOut = string.Empty, errOut = string.Empty;
                    int success = 0;
                    int count = 0;
                    int total = 0;

                    int ret = sshConnection.RunCommand("ls /mnt/media/card/records/*.wav", ref stdOut, ref errOut);
                    if(ret == 0)
                    {
                        // Trailing line breaks are cut first, so the split yields no empty last
                        // entry.
                        string[] wav_list = stdOut.TrimEnd(new char[] { '\r', '\n' }).Split(new char[] { '\n' });
                        
                        total = wav_list.Length + 1;

                        foreach (string file in wav_list)
                        {
                            OnServerTransfertFile?.Invoke(success + 1, total, Path.GetFileName(file));

                            if (DownloadFile(file, to_folder))
                                success++;

                            count++;
                        }
                    }

                    OnServerTransfertFile?.Invoke(success + 1, total, "garralia280.db");

                    if (DownloadFile("/mnt/media/card/records/garralia280.db", to_folder))
                        result = (success == count);

                    sshConnection.Close();
                }

            }
            catch (Exception ex)
            {
                OnServerException?.Invoke(ex.Message);
                return false;
            }

            return result;
        }

        /// <summary>
        /// Uploads every file in the local folder, except those whose name contains
        /// "S02SDcardMount", to the card's records directory. total is the file count minus one,
        /// matching one such excluded file: five files including it give total 4. An empty folder
        /// returns true, since zero uploads equal zero successes.
        /// </summary>
        public bool RestoreRecordFolder(string from_folder)
        {
            bool result = false;

            try
            {
                DirectoryInfo info = new DirectoryInfo(from_folder);

                int success = 0;
                int count = 0;
                int total = info.GetFiles().Length - 1 ;

                foreach (FileInfo file in info.GetFiles())
                {
                    if (!file.Name.Contains("S02SDcardMount"))
                    {
                        OnServerTransfertFile?.Invoke(success + 1, total, file.Name);
                        
                        if (UploadFile(file.FullName, "/mnt/media/card/records/" + file.Name))
                            success++;

                        count++;
                    }
                }

                result = (count == success);
            }
            catch (Exception ex)
            {
                OnServerException?.Invoke(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Needs a prior successful measurement; otherwise server_wave_path is empty and it returns
        /// false without connecting.
        /// </summary>
        public bool GetLastWave(string filename)
        {
            return ((server_wave_path.Length > 0) && DownloadFile(server_wave_path, filename));
        }

        /// <summary>
        /// Uploads the package, makes it executable, then runs it, passing argument 1 when forced.
        /// A failed chmod is reported, but the run is still attempted and its exit code alone sets
        /// the result. Any standard output is forwarded as a message. A failed upload returns false
        /// without an SSH login.
        /// </summary>
        public bool UploadAndRunUpdatPackage(string file, bool force_update)
        {
            bool result = false;

            if (UploadFile(file, PATH_UPDATE_PACKAGE))
            {
                SshExec connexionSsh = new SshExec(FHost, FUser, FPwd);

                try
                {
                    connexionSsh.Connect();
                    if (connexionSsh.Connected)
                    {
                        string stdOut = string.Empty, errOut = string.Empty;

                        int ret = connexionSsh.RunCommand(COMMAND_CHMOD + " " + PATH_UPDATE_PACKAGE, ref stdOut, ref errOut);
                        if (ret == 0)
                            result = true;
                        else
                            OnServerException?.Invoke(errOut);

                        stdOut = string.Empty; errOut = string.Empty;

                        OnServerMessage?.Invoke("Run update package !", LogLevel.Info);

                        if (force_update)
                            ret = connexionSsh.RunCommand(PATH_UPDATE_PACKAGE + " 1", ref stdOut, ref errOut);
                        else
                            ret = connexionSsh.RunCommand(PATH_UPDATE_PACKAGE, ref stdOut, ref errOut);

                        if (ret == 0)
                        {
                            if (stdOut.Length > 0)
                                OnServerMessage?.Invoke(stdOut, LogLevel.Info);

                            OnServerMessage?.Invoke("GARRALIA340 update terminated !", LogLevel.Info);
                            result = true;
                        }
                        else
                        {
                            OnServerException?.Invoke(errOut);
                            result = false;
                        }

                        connexionSsh.Close();
                    }

                }
                catch (Exception ex)
                {
                    OnServerException?.Invoke(ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps the path in single quotes for the shell and rewrites each embedded quote as '\''
        /// so it cannot end the quoting: a'b becomes 'a'\''b'. A null path becomes ''.
        /// </summary>
        public bool SetFileMod777(string file)
        {
            bool result = false;

            SshExec connexionSsh = new SshExec(FHost, FUser, FPwd);

            try
            {
                connexionSsh.Connect();
                if (connexionSsh.Connected)
                {
                    string stdOut = string.Empty, errOut = string.Empty;

                    int ret = connexionSsh.RunCommand(string.Format("chmod 777 '{0}'", (file ?? string.Empty).Replace("'", "'\\''")), ref stdOut, ref errOut);
                    if (ret == 0)
                        result = true;
                    else
                        OnServerException?.Invoke(errOut);

                    connexionSsh.Close();
                }

            }
            catch (Exception ex)
            {
                OnServerException?.Invoke(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Runs df -m on the card partition and expects exactly a header and one data line. The
        /// data line is split on single spaces, so runs of spaces give empty tokens. The first
        /// non-empty token after the device name is taken as the size: "/dev/mmcblk0p1    3780
        /// 120 ..." gives 3780. If df wraps the line, the line count is not 2 and false is
        /// returned.
        /// </summary>
        public bool GetRecordPartitionSize(ref long size)
        {
            bool result = false;
            size = 0;
            SshExec sshConnection = new SshExec(FHost, FUser, FPwd);

            try
            {
                sshConnection.Connect();
                if (sshConnection.Connected)
                {
                    string stdOut = string.Empty, errOut = string.Empty;

                    int ret = sshConnection.RunCommand("df -m /dev/mmcblk0p1", ref stdOut, ref errOut);
                    if (ret != 0)
                        OnServerException?.Invoke(errOut);
                    else
                    {
                        string[] info = stdOut.TrimEnd(new char[] { '\r', '\n' }).Split(new char[] { '\n' });
                        if (info.Length == 2)
                        {
                            string[] args = info[1].Split(new char[] { ' ' });
                            if (args.Length > 1)
                            {
                                for (int i = 1; i < args.Length;i++ )
                                {
                                    if(args[i].Length > 0)
                                    {
                                        size = Convert.ToUInt32(args[i]);
                                        result = true;
                                        break;
                                    }
                                }

                            }
                        }

                    }

                    sshConnection.Close();
                }

            }
            catch (Exception ex)
            {
                OnServerException?.Invoke(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Races two threads: _waitForDevice probes every 500 ms, while WaitTimeout counts timeout
        /// down in one-second steps. Returns true only when the connection task finished with true.
        /// </summary>
        public bool WaitForDevicePowerOn(System.UInt32 timeout)
        {
            // Création des tâches
            var tscTo = new TaskCompletionSource<bool>();
            var tscConnected = new TaskCompletionSource<bool>();

            // Création des threads
            Thread tTo = new Thread(new ThreadStart(() => WaitTimeout(timeout, tscConnected, tscTo)));
            Thread tConnected = new Thread(new ThreadStart(() => _waitForDevice(tscConnected, tscTo)));

            // Démarrage des threads
            tConnected.Start();
            tTo.Start();
           
            // Busy loop with no sleep: the calling thread keeps invoking delegateDoEvents until
            // either task completes.
            while (!tscConnected.Task.IsCompleted && !tscTo.Task.IsCompleted)
                delegateDoEvents?.Invoke();

            return tscConnected.Task.IsCompleted && tscConnected.Task.Result;
        }

        /// <summary>
        /// Thread.CurrentThread.IsAlive is always true for the running thread, so the loop ends
        /// only through break. On success it completes its own task with true and marks the timer
        /// task false; it also stops once the timer has fired. Exceptions are printed and the loop
        /// continues.
        /// </summary>
        public void _waitForDevice(TaskCompletionSource<bool> tsc, TaskCompletionSource<bool> tscTimer)
        {
            while (Thread.CurrentThread.IsAlive)
            {
                try
                {
                    if (IsDeviceConnected())
                    {
                        tsc?.SetResult(true);
                        tscTimer?.SetResult(false);
                        break;
                    }
                    else if (tscTimer.Task.IsCompleted)
                        break;

                    Thread.Sleep(500);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Builds a flat JSON object by string formatting, one tag per component, writing null
        /// versions as "0". The FRAM number is quoted like the others, e.g.
        /// {"garralia340_lib":"1.2",...,"fram":"3"}.
        /// </summary>
        public string GetGARRALIA340AppsInfoToJSONString(GARRALIA340DeviceInfo deviceToUpdate)
        {
            string unknownVersion = "0";

            string json = string.Format("{{\"{0}\":\"{1}\",\"{2}\":\"{3}\",\"{4}\":\"{5}\",\"{6}\":\"{7}\",\"{8}\":\"{9}\",\"{10}\":\"{11}\",\"{12}\":\"{13}\",\"{14}\":\"{15}\",\"{16}\":\"{17}\"}}",

            GARRALIA340LibTag, deviceToUpdate.p_Libsdt_version == null ? unknownVersion : deviceToUpdate.p_Libsdt_version,
            GARRALIA340ServerTag, deviceToUpdate.p_Welredor_version == null ? unknownVersion : deviceToUpdate.p_Welredor_version,
            GARRALIA340BatteryMonitorTag, deviceToUpdate.p_Garralia280BatteryMonitor_version == null ? unknownVersion : deviceToUpdate.p_Garralia280BatteryMonitor_version,
            GARRALIA340ScreenRemoteAppTag, deviceToUpdate.p_Screenreamoteapp_version == null ? unknownVersion : deviceToUpdate.p_Screenreamoteapp_version,
            GARRALIA340DBTag, deviceToUpdate.p_Garralia280_db_version == null ? unknownVersion : deviceToUpdate.p_Garralia280_db_version,
            GARRALIA340DBSensorTag, deviceToUpdate.p_Garralia280sensor_db_version == null ? unknownVersion : deviceToUpdate.p_Garralia280sensor_db_version,
            GARRALIA340DBConfigTag, deviceToUpdate.p_Garralia280config_db_version == null ? unknownVersion : deviceToUpdate.p_Garralia280config_db_version,
            BluetoothAudioTag, deviceToUpdate.p_BluetoothVersion == null ? unknownVersion : deviceToUpdate.p_BluetoothVersion,
            FRAMTag, deviceToUpdate.p_FramVersion);

            return json;
        }

        /// <summary>
        /// Parses stored mode JSON back into 16 flags. Only option1 is read, and only the string
        /// "1" sets the first flag. Null or empty input gives all false. With any other input, a
        /// missing option1 throws NullReferenceException and invalid JSON throws
        /// JsonReaderException to the caller.
        /// </summary>
        public static bool[] ConvertGARRALIA340ModeToArray(string garralia340Mode_json)
        {
            bool[] garralia340Mode = new bool[16];

            if (garralia340Mode_json != null && garralia340Mode_json != string.Empty)
            {
                JObject options = JObject.Parse(garralia340Mode_json);

                garralia340Mode[0] = options["option1"].ToString().Equals("1");
            }

            return garralia340Mode;
        }

        /// <summary>
        /// A ping with a 500 ms limit comes first, so an absent device fails quickly without an SSH
        /// attempt. A throwaway JSch session then logs in with host key checking turned off and a
        /// 1000 ms connect limit, and the finally block always disconnects it. Any exception counts
        /// as not connected.
        /// </summary>
        public bool IsDeviceConnected()
        {
            bool val = false;
            Session session = null;

            try
            {
                //Pas de connexion vers 192.168.210.1, on ne cherche pas à aller plus loin
                Ping pingSender = new Ping();
                
                if (pingSender.Send(FHost, 500).Status == IPStatus.Success)
                {
                    JSch jsch = new JSch();
                    session = jsch.getSession(FUser, FHost);
                    Hashtable config = new Hashtable();
                    config.put("StrictHostKeyChecking", "no");
                    session.setConfig(config);
                    session.setPassword(FPwd);
                    session.connect(1000);
                    val = session.isConnected();
                }
            }
            catch (Exception)
            {
                val = false;
            }
            finally
            {
                if (session != null)
                    session.disconnect();
            }

            return val;
        }

        /// <summary>
        /// Creates the shared session once; later calls do nothing until Disconnect sets it back to
        /// null.
        /// </summary>
        private void InitSshConnection()
        {
            if (session == null)
            {
                JSch jsch = new JSch();
                session = jsch.getSession(FUser, FHost);
                Hashtable config = new Hashtable();
                config.put("StrictHostKeyChecking", "no");
                session.setConfig(config);
                session.setPassword(FPwd);
                session.connect(1000);
            }
        }
        
        /// <summary>
        /// Reachable means ping plus SSH login. Garralia280Stop then stops the device app only if
        /// welredor is not already running. With wait false, reachability alone returns true; with
        /// wait true, welredor must be found running afterwards. A ThreadAbortException clears the
        /// status without a report.
        /// </summary>
        public bool Start(bool wait)
        {
            try
            {
                if (IsDeviceConnected())
                { 
                    OnServerMessage?.Invoke("GARRALIA340 device connected to PC", LogLevel.Verbose);

                    Garralia280Stop(wait);

                    if (wait)
                    {
                        if (AppRunning(COMMAND_WELREDOR))
                            return true;
                    }
                    else
                        return true;

                }
            }
            catch (ThreadAbortException)
            {
                GARRALIA340Status = false;
            }
            catch (Exception ex)
            {
                OnServerException?.Invoke(ex.Message);
                GARRALIA340Status = false;
            }

            return false;
        }

        /// <summary>
        /// If the garralia280 app is not running, the welredor server is killed and relaunched;
        /// otherwise Start(false) stops the app. After half a second, the result is whether
        /// welredor is running.
        /// </summary>
        public bool Restart()
        {
            try
            {
                if (IsDeviceConnected())
                {
                    if (!AppRunning("garralia280"))
                        WelredorRestart();
                    else
                        Start(false);

                    Thread.Sleep(500);

                    if (AppRunning(COMMAND_WELREDOR))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                OnServerException?.Invoke(ex.Message);
            }

            return false;
        }
        
        /// <summary>
        /// Optionally restarts the device app, then clears the transaction flag so that the next
        /// CloseClient really closes; the socket itself is not closed here.
        /// </summary>
        public void Stop(bool restart_garralia280app, bool wait)
        {
            try
            {
                if (IsDeviceConnected())
                {
                    if (restart_garralia280app)
                        Garralia280Start(wait);
                    
                    Transaction = false;

                    OnServerMessage?.Invoke(string.Empty, LogLevel.Info);
                }
            }
            catch (Exception ex)
            {
                OnServerException?.Invoke(ex.Message);
            }
        }
        
        /// <summary>
        /// Transaction is cleared first because CloseClient does nothing while it is set. The
        /// shared SSH session, if any, is then dropped.
        /// </summary>
        public void Disconnect()
        {
            Transaction = false;

            CloseClient();

            if (session != null)
            {
                session.disconnect();
                session = null;
            }

            OnServerMessage?.Invoke(string.Empty, LogLevel.Info);
        }

        /// <summary>
        /// The socket is opened before the flag is set, since OpenClient returns early once
        /// Transaction is true. From then on, RunCommand reuses this connection.
        /// </summary>
        public void BeginTransaction()
        {
            OpenClient();
            Transaction = true;
        }

        /// <summary>
        /// Mirrors BeginTransaction: the flag must be false before CloseClient, or the socket would
        /// stay open.
        /// </summary>
        public void EndTransaction()
        {
            Transaction = false;
            CloseClient();
        }

        /// <summary>
        /// Variant of OpenClient that connects the existing socket object instead of a fresh one,
        /// without checking whether it is already connected.
        /// </summary>
        private bool _OpenClient()
        {
            if (!Transaction)
            {
                if (FSocketClient == null)
                    FSocketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                
                try
                {
                    IPEndPoint ipep = new IPEndPoint(IPAddress.Parse(FHost), FPort);

                    IAsyncResult result = FSocketClient.BeginConnect(ipep, null, null);
                    if (result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(1000), true))
                    {
                        // With Blocking off, Receive and Send do not wait and the receive and send
                        // timeouts have no effect. That is why Receive and WaitResponse poll
                        // Available instead.
                        FSocketClient.Blocking = false;
                        FSocketClient.ReceiveBufferSize = 16 * 1024;
                        FSocketClient.ReceiveTimeout = 3000;
                        FSocketClient.SendTimeout = 3000;

                        FSocketClient.EndConnect(result);
                    }
                    else
                        FSocketClient.Close(); 
                }
                catch (SocketException ex)
                {
                    OnServerException?.Invoke(ex.Message);
                }
                catch (Exception ex)
                {
                    OnServerException?.Invoke(ex.Message);
                }

            }

            return ClientConnected();
        }

        /// <summary>
        /// Outside a transaction, a new Socket is created whenever the current one is not
        /// connected, since a closed Socket cannot connect again. The connect gets 1000 ms; on
        /// timeout the socket is closed, so ClientConnected reports false. Errors are reported, not
        /// thrown. Inside a transaction, only the current state is returned.
        /// </summary>
        private bool OpenClient()
        {
            if (!Transaction)
            {
                if (FSocketClient == null)
                    FSocketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                if (!FSocketClient.Connected)
                {
                    try
                    {
                        FSocketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        IPEndPoint ipep = new IPEndPoint(IPAddress.Parse(FHost), FPort);

                        IAsyncResult result = FSocketClient.BeginConnect(ipep, null, null);

                        if (result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(1000), true))
                        {
                            // we have connected
                            FSocketClient.Blocking = false;
                            FSocketClient.ReceiveBufferSize = 16 * 1024;
                            FSocketClient.ReceiveTimeout = 3000;
                            FSocketClient.SendTimeout = 3000;

                            // EndConnect completes the asynchronous connect and throws
                            // SocketException if it failed; the handlers below report that.
                            FSocketClient.EndConnect(result);
                        }
                        else
                            FSocketClient.Close(); 
                    }
                    catch (SocketException ex)
                    {
                        OnServerException?.Invoke(ex.Message);
                    }
                    catch (Exception ex)
                    {
                        OnServerException?.Invoke(ex.Message);
                    }
                    
                }
            }

            return ClientConnected();
        }

        /// <summary>
        /// Does nothing inside a transaction. Otherwise it closes and nulls the socket, so the next
        /// OpenClient builds a new one.
        /// </summary>
        private void CloseClient()
        {
            if (!Transaction)
            {
                if (FSocketClient != null)
                {
                    FSocketClient.Close();
                    FSocketClient = null;
                }
            }
        }

        public bool IsConnected()
        {
            return ClientConnected();
        }

        /// <summary>
        /// Socket.Connected reflects the last I/O operation rather than a live check, so true does
        /// not prove the device still answers.
        /// </summary>
        private bool ClientConnected()
        {
            if (FSocketClient != null)
                if (FSocketClient.Connected)
                    return true;

            return false;
        }

        public bool ServerRunning()
        {
            return AppRunning(COMMAND_WELREDOR);
        }

        /// <summary>
        /// Runs pidof over a fresh SSH login. A true result needs exit code 0 and output that
        /// converts to a nonzero UInt16. Output listing more than one PID, or a PID above 65535,
        /// fails the conversion, is reported and gives false. Connection failures are reported with
        /// a fixed message.
        /// </summary>
        private bool AppRunning(string appName)
        {
            bool result = false;

            SshExec sshConnection = new SshExec(FHost, FUser, FPwd);

            try
            {
                sshConnection.Connect();
                if (sshConnection.Connected)
                {
                    string stdOut = string.Empty, errOut = string.Empty;
                    int ret = sshConnection.RunCommand(string.Format("pidof {0}", appName), ref stdOut, ref errOut);
                    if (ret == 0 && stdOut.Length > 0 && Convert.ToUInt16(stdOut) != 0)
                        result = true;

                    sshConnection.Close();
                }
            }
            catch (SocketException)
            {
                sshConnection.Close();
                OnServerException?.Invoke("No response from the device, could not create connection");
            }
            catch (JSchException)
            {
                sshConnection.Close();
                OnServerException?.Invoke("No response from the device, could not create connection");
            }
            catch (Exception ex)
            {
                sshConnection.Close();
                OnServerException?.Invoke(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Acts only when welredor is not running: it runs the stop script and waits two seconds.
        /// When welredor is already up, it just logs that.
        /// </summary>
        private void Garralia280Stop(bool wait)
        {
            if (!AppRunning(COMMAND_WELREDOR))
            {
                OnServerMessage?.Invoke("Stopping GARRALIA340 application and starting GARRALIA340 server...", LogLevel.Info);

                SshExec sshExec = new SshExec(FHost, FUser, FPwd);

                try
                {
                    sshExec.Connect();
                    if (sshExec.Connected)
                    {
                        string stdOut = string.Empty, errOut = string.Empty;
                        sshExec.RunCommand(COMMAND_STOP_APP, ref stdOut, ref errOut);
                        Thread.Sleep(2000);
                        sshExec.Close();
                    }
                }
                catch (IOException)
                {
                    OnServerException?.Invoke("No response from the device, could not create connection");
                }
                catch (Exception ex)
                {
                    OnServerException?.Invoke(ex.Message);
                }
                finally
                {
                    sshExec.Close();
                    OnServerMessage?.Invoke(string.Empty, LogLevel.Info);
                }
            }
            else
                OnServerMessage?.Invoke("GARRALIA340 server already running", LogLevel.Info);
        }

        /// <summary>
        /// Checks welredor with separate SSH logins. A running instance gets a plain kill, then
        /// kill -9 after half a second if it is still present. The server is then started with
        /// nohup in the background, with output sent to a log file, so the command returns at once.
        /// </summary>
        private void WelredorRestart()
        {
            OnServerMessage?.Invoke("Restarting GARRALIA340 server...", LogLevel.Info);

            SshExec sshExec = new SshExec(FHost, FUser, FPwd);

            try
            {
                sshExec.Connect();
                if (sshExec.Connected)
                {
                    string stdOut = string.Empty, errOut = string.Empty;
                    if (AppRunning(COMMAND_WELREDOR))
                    {
                        sshExec.RunCommand("kill $(pidof welredor) > /dev/null", ref stdOut, ref errOut);

                        Thread.Sleep(500);

                        if (AppRunning(COMMAND_WELREDOR))
                        {
                            sshExec.RunCommand("kill -9 $(pidof welredor) > /dev/null", ref stdOut, ref errOut);
                        }

                        Thread.Sleep(500);
                    }

                    sshExec.RunCommand("nohup /sbin/welredor > /tmp/welredor.log 2>&1 &", ref stdOut, ref errOut);
                    Thread.Sleep(500);
                    sshExec.Close();
                }
            }
            catch (Exception ex)
            {
                OnServerException?.Invoke(ex.Message);
            }
            finally
            {
                sshExec.Close();
                OnServerMessage?.Invoke(string.Empty, LogLevel.Info);
            }
        }

        /// <summary>
        /// Forwards the command's output stream as Info messages, skipping chunks that contain
        /// "process", until Read returns -1. Each read of up to 1024 bytes is decoded as ASCII.
        /// </summary>
        private bool WaitCommand(ChannelExec jexec)
        {
            Stream input = jexec.getInputStream();
            byte[] buffer = new byte[1024];
            int bytesRead = 0;

            while (true)
            {
                bytesRead = input.Read(buffer, 0, buffer.Length);

                if (bytesRead == -1)
                    break;

                string output = Encoding.ASCII.GetString(buffer, 0, bytesRead);

                if(!output.Contains("process"))
                    OnServerMessage?.Invoke(output, LogLevel.Info);
            }

            return true;
        }

        /// <summary>
        /// Starts the device app with its start script only when pidof does not find garralia280.
        /// The two-second pause applies only with wait.
        /// </summary>
        private void Garralia280Start(bool wait)
        {
            if (!AppRunning("garralia280"))
            {
                SshExec sshExec = new SshExec(FHost, FUser, FPwd);

                try
                {
                    sshExec.Connect();
                    if (sshExec.Connected)
                    {
                        OnServerMessage?.Invoke("Starting GARRALIA340app...", LogLevel.Info);

                        string stdOut = string.Empty, errOut = string.Empty;
                        sshExec.RunCommand("/sbin/garralia280start", ref stdOut, ref errOut);

                        if(wait)
                            Thread.Sleep(2000);
                        
                        sshExec.Close();
                    }
                    else
                        OnServerException?.Invoke("Connection failed");

                }
                catch (Exception ex)
                {
                    OnServerException?.Invoke(ex.Message);
                }
                finally
                {
                    sshExec.Close();
                    OnServerMessage?.Invoke(string.Empty, LogLevel.Info);
                }
            }
        }

        /// <summary>
        /// Loops until Send returns 0. Each partial send shrinks the remaining count and advances
        /// the offset, so 100 bytes sent as 60 then 40 end with a call of size 0, which returns 0.
        /// On the non-blocking socket a full buffer throws SocketException instead, and RunCommand
        /// catches it.
        /// </summary>
        private void Send(byte[] data)
        {
            int bytesToSend = data.Length;
            int totalBytesSent = 0;
            int bytesSent = 0;

            while ((bytesSent = FSocketClient.Send(data, totalBytesSent, bytesToSend, SocketFlags.None)) > 0)
            {
                bytesToSend -= bytesSent;
                totalBytesSent += bytesSent;
            }
        }

        /// <summary>
        /// Reads one byte per call and tracks the brace depth: {"a":{"b":1}} goes 1, 2, 1, 0. At
        /// depth 0 it stops once nothing is buffered; while the depth is positive it waits through
        /// WaitResponse for the rest. Braces inside string values are counted too.
        /// </summary>
        private byte[] Receive()
        {
            List<byte> result_list = new List<byte>();
            int totalBytesReceived = 0;
            int bytesReceived = 1;
            byte[] rcvBytes = new byte[1];
            int depth = 0;

            // A reply is one JSON object: read on until its braces close, the rest may come in later segments
            while (FSocketClient.Available > 0 || (depth > 0 && WaitResponse()))
            {
                bytesReceived = FSocketClient.Receive(rcvBytes, 1, SocketFlags.None);

                if (bytesReceived <= 0)
                    break;

                totalBytesReceived += bytesReceived;

                for (int i = 0; i < bytesReceived; i++)
                {
                    result_list.Add(rcvBytes[i]);
                    depth += (rcvBytes[i] == '{') ? 1 : (rcvBytes[i] == '}') ? -1 : 0;
                }
            }

            return result_list.ToArray();
        }

        /// <summary>
        /// Polls Available every 100 ms until data arrives or FServerResponseTimeout passes, which
        /// is about 100 polls for 10000 ms. True means at least one byte is buffered.
        /// </summary>
        private bool WaitResponse()
        {
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();

                while (FSocketClient.Available == 0)
                {
                    Thread.Sleep(100);

                    if (sw.ElapsedMilliseconds > FServerResponseTimeout)
                        break;
                }
            }
            finally
            {
                sw.Stop();
            }

            return (FSocketClient.Available > 0);
        }

        /// <summary>
        /// Encodes the command as ASCII, sends it, waits for the first byte and reads one JSON
        /// reply, decoded with Encoding.Default. Returns an empty string when the socket cannot
        /// open or nothing arrives, which makes callers' JObject.Parse fail. The socket is closed
        /// after each command unless a transaction is open. Only SocketException is caught here.
        /// </summary>
        public string RunCommand(string cmd)
        {
            string result = string.Empty;

            try
            {
                if (OpenClient())
                {
                    byte[] send = Encoding.ASCII.GetBytes(cmd);

                    Send(send);

                    if (WaitResponse())
                    {
                        byte[] data = Receive();

                        result = System.Text.Encoding.Default.GetString(data);
                    }
                    else
                        OnServerMessage?.Invoke("No Response during " + FServerResponseTimeout + " millisec", LogLevel.Warning);

                    CloseClient();
                }
            }
            catch (SocketException ex)
            {
                CloseClient();
                OnServerException?.Invoke(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Counts down second ticks of one second each and, at zero, completes tscTimer with true,
        /// so 3 ends after about three seconds. It stops early once tsc completes. SetResult on an
        /// already completed timer throws InvalidOperationException, which is printed and ends the
        /// thread.
        /// </summary>
        public void WaitTimeout(uint second, TaskCompletionSource<bool> tsc, TaskCompletionSource<bool> tscTimer)
        {
            uint i = second;

            try
            {
                while (Thread.CurrentThread.IsAlive)
                {
                    if (tsc.Task.IsCompleted)
                        break;

                    Thread.Sleep(1000);
                    i--;

                    if (i <= 0)
                    {
                        if (tscTimer != null)
                            tscTimer.SetResult(true);
                        break;
                    }
                }
            }
            catch (System.InvalidOperationException e)
            {
                Console.WriteLine("Exception catch in WaitTimeout: " + e.Message);
                return;
            }
        }

        /// <summary>
        /// Poll waits up to 100000 microseconds, or 0.1 s, for readable data. When data is there,
        /// up to 512 bytes are read and the decoded text is compared with "ack", ignoring case. A
        /// match completes the measurement task and marks the timer false. The loop stops once the
        /// timer fires; exceptions are reported and the loop continues.
        /// </summary>
        private void WaitForMeasurement(TaskCompletionSource<bool> tsc, TaskCompletionSource<bool> tscTimer)
        {
            while (Thread.CurrentThread.IsAlive)
            {
                try
                {
                    string response = string.Empty;

                    if (tscTimer.Task.IsCompleted)
                        break;

                    OnServerMessage?.Invoke("Waiting for server to complete measurement", LogLevel.Info);

                    if (FSocketClient.Available > 0)
                    {
                        byte[] rec_bytes = new byte[512];

                        FSocketClient.Receive(rec_bytes, SocketFlags.None);

                        response = System.Text.Encoding.Default.GetString(rec_bytes);

                        if (String.Compare(response, "ack", true) == 0)
                        {
                            tsc?.SetResult(true);
                            tscTimer.SetResult(false);
                            break;
                        }
                        else if (tscTimer.Task.IsCompleted)
                            break;

                        Thread.Sleep(500);
                    }
                    else
                        FSocketClient.Poll(100000, SelectMode.SelectRead);
                }
                catch(Exception ex)
                {
                    OnServerException?.Invoke(ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends getmeasurement with mode 0 straight on the open transaction socket, then races
        /// WaitForMeasurement's acknowledgement against a countdown of 2 × recording_time seconds.
        /// After an acknowledgement and a 500 ms pause, a single receive of up to 512 bytes must
        /// hold the whole result JSON.
        /// </summary>
        private bool GetMeasurement()
        {
            System.Console.WriteLine("Waiting for server to complete measurement");

            OnServerMessage?.Invoke("Waiting for server to complete measurement", LogLevel.Info);

            try
            {
                JObject cmd = new JObject();

                cmd["getmeasurement"] = JObject.FromObject(new { mode = 0 });

                FSocketClient.Send(Encoding.ASCII.GetBytes(cmd.ToString()), SocketFlags.None);

                // Création des tâches
                var tscMeas = new TaskCompletionSource<bool>();
                var tscTo = new TaskCompletionSource<bool>();

                // Création des threads
                Thread tTo = new Thread(new ThreadStart(() => WaitTimeout(recording_time * 2, tscMeas, tscTo)));
                Thread tMeas = new Thread(new ThreadStart(() => WaitForMeasurement(tscMeas, tscTo)));

                tMeas.Start();
                tTo.Start();
                
                Task.WaitAny(tscMeas.Task, tscTo.Task);

                if (tscMeas.Task.IsCompleted && !tscMeas.Task.IsCanceled)
                {
                    byte[] rec_bytes = new byte[512];
                    Thread.Sleep(500);
                    FSocketClient.Receive(rec_bytes, SocketFlags.None);

                    // Bare nan and inf are not valid JSON numbers, so each is replaced by 0 before
                    // parsing: "rms": nan becomes "rms": 0. The replacement is plain text
                    // substitution over the whole reply.
                    JObject response = JObject.Parse(System.Text.Encoding.Default.GetString(rec_bytes).Replace("nan", "0").Replace("inf", "0"));

                    rms = Convert.ToDouble(response["rms"]);
                    peak = Convert.ToDouble(response["peak"]);
                    maxrms = Convert.ToDouble(response["maxrms"]);
                    wave_size = Convert.ToUInt32(response["wavesize"]);
                    server_wave_path = response["wavepath"].ToString();

                    return true;
                }
                else
                    OnServerMessage?.Invoke(string.Format("Server not response within {0}sec", recording_time), LogLevel.Warning);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in getMeasurement: " + e.Message);
                OnServerException?.Invoke(e.Message);
            }

            return false;
        }
        
        /// <summary>
        /// Polls getstatusmeasurement once a second through RunCommand, which reuses the
        /// transaction socket, and passes each percent to OnServerMeasurementProgress. A value of
        /// 100 or more completes tsc, and a fired timer stops the loop. A final -1 tells listeners
        /// that progress reporting has ended.
        /// </summary>
        private void GetStatusMeasurement(TaskCompletionSource<bool> tsc, TaskCompletionSource<bool> tscTimer)
        {
            while (Thread.CurrentThread.IsAlive)
            {
                JObject cmd = new JObject();
                cmd["getstatusmeasurement"] = string.Empty;

                string json = RunCommand(cmd.ToString());

                try
                {
                    JObject response = JObject.Parse(json);

                    int percentage = Convert.ToByte(response["percent"]);
                    
                    OnServerMeasurementProgress?.Invoke(percentage);
                    Console.WriteLine("getStatusMeasurement: " + percentage);

                    if (percentage >= 100)
                    {
                        tsc?.SetResult(true);
                        break;
                    }
                    else if (tscTimer.Task.IsCompleted)
                        break;

                    Thread.Sleep(1000);
                }
                catch (Exception e)
                {
                    OnServerException?.Invoke(e.Message);

                    if (tscTimer.Task.IsCompleted)
                        break;
                }
            }

            OnServerMeasurementProgress?.Invoke(-1);
        }
        
        /// <summary>
        /// Holds one socket for the whole measurement: BeginTransaction keeps it open through the
        /// start command, the status polling and GetMeasurement, and EndTransaction in finally
        /// closes it. The device must answer start with 1. Progress polling then races a countdown
        /// of 2 × recording_time seconds, so a recording of 30 allows 60 s of progress and another
        /// 60 s for the acknowledgement.
        /// </summary>
        private bool StartMeasurement()
        {
            bool result = false;

            JObject cmd = new JObject();
            cmd["startmeasurement"] = JObject.FromObject(new { record = recording_time});

            try
            {
                BeginTransaction();
                
                string json = RunCommand(cmd.ToString());
                
                JObject response = JObject.Parse(json);

                if (Convert.ToByte(response["start"]) == 1)
                {
                    // Création des tâches
                    var tscMeas = new TaskCompletionSource<bool>();
                    var tscTo = new TaskCompletionSource<bool>();

                    // Création des threads
                    Thread tTo = new Thread(new ThreadStart(() => WaitTimeout(recording_time * 2, tscMeas, tscTo)));
                    Thread tMeas = new Thread(new ThreadStart(() => GetStatusMeasurement(tscMeas, tscTo)));

                    // Démarrage des threads
                    tMeas.Start();
                    tTo.Start();

                    // Either task may finish first. The measurement is fetched only when the
                    // progress task completed, and the other thread ends by itself on its next
                    // check.
                    Task.WaitAny(tscMeas.Task, tscTo.Task);

                    if (tscMeas.Task.IsCompleted && !tscMeas.Task.IsCanceled)
                        result = GetMeasurement();
                }
            }
            catch (Exception e)
            {
                OnServerException?.Invoke(e.Message);
            }
            finally
            {
                EndTransaction();
            }

            return result;
        }
        
        /// <summary>
        /// Polls transfert_ended every 500 ms. It completes tsc when the flag is set and stops once
        /// the timer task has fired.
        /// </summary>
        private void WaitForTransfert(TaskCompletionSource<bool> tsc, TaskCompletionSource<bool> tscTimer)
        {
            while (Thread.CurrentThread.IsAlive)
            {
                if (transfert_ended)
                {
                    if (tsc != null)
                        tsc.SetResult(true);
                    break;
                }
                else if (tscTimer.Task.IsCompleted)
                    break;

                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Forwards SCP progress unchanged, dropping the paths.
        /// </summary>
        private void OnProgressTransfertFile(string src, string dst, int transferredBytes, int totalBytes, string msg)
        {
            OnServerTransfertProgress?.Invoke(transferredBytes, totalBytes, msg);
        }

        private void OnStartTransfertFile(string src, string dst, int transferredBytes, int totalBytes, string msg)
        {
            transfert_ended = false;
        }

        /// <summary>
        /// Marks the transfer finished for WaitForTransfert and sends -1, -1 and an empty text to
        /// listeners as the end marker.
        /// </summary>
        private void OnEndTransfertFile(string src, string dst, int transferredBytes, int totalBytes, string msg)
        {
            transfert_ended = true;
            OnServerTransfertProgress?.Invoke(-1, -1, string.Empty);
        }

        /// <summary>
        /// Opens a new SCP connection, hooks the three callbacks and copies srcFile from the device
        /// to filename. Whether the copy finishes inside From or later, success means
        /// transfert_ended became true before a 180-second countdown ran out. The connection is
        /// closed either way. The flag is reset first, so an earlier transfer's end does not count.
        /// </summary>
        public bool DownloadFile(string srcFile, string filename)
        {
            transfert_ended = false;

            bool result = false;

            Scp scp = null;

            try
            {
                scp = new Scp(FHost, FUser, FPwd);
                scp.Connect();

                scp.OnTransferStart += OnStartTransfertFile;
                scp.OnTransferProgress += OnProgressTransfertFile;
                scp.OnTransferEnd += OnEndTransfertFile;

                scp.From(srcFile, filename);

                // Création des tâches
                var tscTransfert = new TaskCompletionSource<bool>();
                var tscTo = new TaskCompletionSource<bool>();

                // Création des threads
                Thread thTransfert = new Thread(new ThreadStart(() => WaitForTransfert(tscTransfert, tscTo)));
                Thread thTo = new Thread(new ThreadStart(() => WaitTimeout(180, tscTransfert, tscTo)));

                // Démarrage des threads
                thTransfert.Start();
                thTo.Start();

                Task.WaitAny(tscTransfert.Task, tscTo.Task);

                scp.Close();

                // No code cancels these tasks, so the result is simply whether the transfer task
                // completed.
                result = tscTransfert.Task.IsCompleted && !tscTransfert.Task.IsCanceled;
            }
            catch (Exception ex)
            {
                if (scp != null)
                    scp.Close();

                OnServerException?.Invoke(ex.Message);
                result = false;
            }

            return result;
        }
        
        /// <summary>
        /// Mirror of DownloadFile that copies a local file to the device with To, using the same
        /// callbacks, flag and 180-second limit.
        /// </summary>
        public bool UploadFile(string srcFile, string filename)
        {
            transfert_ended = false;

            bool result = false;

            Scp scp = null;

            try
            {
                scp = new Scp(FHost, FUser, FPwd);
                scp.Connect();

                scp.OnTransferStart += OnStartTransfertFile;
                scp.OnTransferProgress += OnProgressTransfertFile;
                scp.OnTransferEnd += OnEndTransfertFile;

                scp.To(srcFile, filename);

                // Création des tâches
                var tscTransfert = new TaskCompletionSource<bool>();
                var tscTo = new TaskCompletionSource<bool>();

                // Création des threads
                Thread thTransfert = new Thread(new ThreadStart(() => WaitForTransfert(tscTransfert, tscTo)));
                Thread thTo = new Thread(new ThreadStart(() => WaitTimeout(180, tscTransfert, tscTo)));

                // Démarrage des threads
                thTransfert.Start();
                thTo.Start();

                Task.WaitAny(tscTransfert.Task, tscTo.Task);

                scp.Close();

                result = tscTransfert.Task.IsCompleted && !tscTransfert.Task.IsCanceled;
            }
            catch (Exception ex)
            {
                if (scp != null)
                    scp.Close();

                OnServerException?.Invoke(ex.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Requires the welredor server to be running after Start(true), then fetches device info
        /// after a 500 ms pause. Success sets the status and running flags, builds the apps version
        /// JSON and sets the device clock when libsdt is new enough. The finally block always
        /// builds the returned summary through GetGARRALIA340ServerInfo, so callers get an object
        /// even on failure. A NullReferenceException anywhere clears the status without a report.
        /// </summary>
        public GARRALIADeviceInfo Connect340(SoftwareCode softCode = SoftwareCode.APPLICATION_GARRALIA340_BTONE)
        {
            GARRALIADeviceInfo garralia340deviceInfo = new GARRALIADeviceInfo();
            try
            {
                int cGarralia340Error = 0;

                if (Start(true))
                {
                    OnServerMessage?.Invoke("GARRALIA340 server launch.", LogLevel.Verbose);
                    m_device340Info.p_GARRALIA340IsPlugged = true;

                    Thread.Sleep(500);

                    if (GetDeviceInfo(ref m_device340Info))
                    {
                        OnServerMessage?.Invoke("GARRALIA340 device server started.", LogLevel.Verbose);
                        GARRALIA340Status = true;
                        m_device340Info.p_ServerIsRunning = true;
                        m_device340Info.p_DeviceAppsVersionNo = GetGARRALIA340AppsInfoToJSONString(m_device340Info);
                        
                        setDateTime(m_device340Info.p_Libsdt_version);
                    }
                    else
                    {
                        cGarralia340Error = 1;
                    }

                    if (cGarralia340Error > 0)
                    {
                        GARRALIA340Status = false;
                        m_device340Info.p_ServerIsRunning = false;
                    }
                }
                else
                {
                    OnServerException?.Invoke("Unable to contact GARRALIA340 server.");
                    GARRALIA340Status = false;
                    m_device340Info.p_GARRALIA340IsPlugged = false;
                }

            }
            catch (ThreadAbortException)
            {
                GARRALIA340Status = false;
                OnServerException?.Invoke("Connection was aborted.");
            }
            catch (NullReferenceException)
            {
                GARRALIA340Status = false;
            }
            catch (Exception ex)
            {
                GARRALIA340Status = false;
                OnServerException?.Invoke(ex.Message);
            }
            finally
            {
                System.Console.WriteLine(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> GARRALIA340Status : " + GARRALIA340Status.ToString());
                garralia340deviceInfo = GetGARRALIA340ServerInfo();
            }

            return garralia340deviceInfo;
        }
       
        /// <summary>
        /// Copies identity and version numbers only when the server was marked running; otherwise
        /// all fields keep their defaults. The firmware text has its dots removed and is parsed, so
        /// "1.4.2" becomes 142; text that does not parse leaves the field unset.
        /// </summary>
        public GARRALIADeviceInfo GetGARRALIA340ServerInfo()
        {
            int ver;

            GARRALIADeviceInfo garralia340deviceInfo = new GARRALIADeviceInfo();

            if (m_device340Info.p_ServerIsRunning)
            {
                garralia340deviceInfo.p_PcbNr = m_device340Info.p_PcbNr;
                garralia340deviceInfo.p_EquipmentNr = m_device340Info.p_EquipmentNr;
                garralia340deviceInfo.p_PcbIssue = m_device340Info.p_PcbIssue;
                garralia340deviceInfo.p_FpgaVersionNo = m_device340Info.p_FpgaVersionNo;
                garralia340deviceInfo.p_KernelVersionNo = m_device340Info.p_KernelVersionNo;
                garralia340deviceInfo.p_WebServiceVersionNo = m_device340Info.p_WebServiceVersionNo;
                garralia340deviceInfo.p_UbootVersionNo = m_device340Info.p_UbootVersionNo;
                garralia340deviceInfo.p_DeviceType = DeviceType.GARRALIA340;
                garralia340deviceInfo.p_FramVersion = m_device340Info.p_FramVersion;

                if (Int32.TryParse(m_device340Info.p_FirmwareVersionAsString.Replace(".", string.Empty), out ver))
                    garralia340deviceInfo.p_FirmwareVersionNo = ver;

                garralia340deviceInfo.p_UpdatePackageVersionNo = m_device340Info.p_UpdatePackageVersionNo;
                garralia340deviceInfo.p_DeviceAppsVersionNo = m_device340Info.p_DeviceAppsVersionNo;
            }

            return garralia340deviceInfo;
        }
        
    }
    
}
