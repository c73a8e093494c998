// Stand-in for the maker's ARGEE library: ARGEE program state and login through GOM reads and
// writes of the adapter's IBTP communication.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Brarivik.Common.Logging;
using Brarivik.Common.Types;
using Brarivik.Protocols.Ibtp;

namespace Brarivik.Argee
{
    public delegate void NeedPasswordForArgeeDeviceEventDelegate(object sender, NeedPasswordEventArgs e);

    /// <summary>
    /// Raised when a login needs the device password. A handler sets Password; null cancels.
    /// </summary>
    public class NeedPasswordEventArgs : EventArgs
    {
        public NeedPasswordEventArgs(PhysicalAddress macAddress, IPAddress ipAddress)
        {
            MacAddress = macAddress;
            IpAddress = ipAddress;
        }

        public PhysicalAddress MacAddress { get; }
        public IPAddress IpAddress { get; }
        public string Password { get; set; }
    }

    /// <summary>
    /// What a device answered to one ARGEE read; fields it did not answer stay null.
    /// </summary>
    public class ArgeeDevice
    {
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public IPAddress NetworkAdapterIp { get; set; }
        public bool? IsLocked { get; set; }
        public bool? IsRunning { get; set; }
        public string ProjectTitle { get; set; }
        public int? ProgramVersion { get; set; }
        public Version KernelVersion { get; set; }
    }

    public class ArgeeDeviceEventArgs : EventArgs
    {
        public ArgeeDeviceEventArgs(ArgeeDevice argeeDevice)
        {
            ArgeeDevice = argeeDevice;
        }

        public ArgeeDevice ArgeeDevice { get; }
    }

    /// <summary>
    /// The data of ARGEE GOM requests: [length][session id, UTF-8][value].
    /// </summary>
    public static class ArgeeData
    {
        public static byte[] WithSession(string sessionId, byte[] value)
        {
            var session = Encoding.UTF8.GetBytes(sessionId);
            return new[] { (byte)session.Length }.Concat(session).Concat(value).ToArray();
        }

        /// <summary>
        /// The value after the session id; sessionId is "" when data is empty.
        /// </summary>
        public static byte[] SplitSession(byte[] data, out string sessionId)
        {
            var length = data.Length == 0 ? 0 : Math.Min(data[0], data.Length - 1);
            sessionId = Encoding.UTF8.GetString(data, Math.Min(1, data.Length), length);
            return data.Skip(1 + length).ToArray();
        }
    }

    public class ArgeeCommunicationManager
    {
        public ArgeeCommunicationManager(Dictionary<IPAddress, IbtpCommunication> ibtpCommunications)
        {
            UpdateArgeeCommunicationList(ibtpCommunications);
        }

        public Dictionary<IPAddress, ArgeeCommunication> ArgeeCommunications { get; } = new Dictionary<IPAddress, ArgeeCommunication>();

        /// <summary>
        /// Keeps the ARGEE communication of every adapter whose IBTP communication is unchanged.
        /// </summary>
        public void UpdateArgeeCommunicationList(Dictionary<IPAddress, IbtpCommunication> ibtpCommunications)
        {
            foreach (var ip in ArgeeCommunications.Keys.Where(ip => !ibtpCommunications.ContainsKey(ip) || ibtpCommunications[ip] != ArgeeCommunications[ip].IbtpCommunication).ToList())
            {
                ArgeeCommunications.Remove(ip);
            }
            foreach (var pair in ibtpCommunications.Where(p => !ArgeeCommunications.ContainsKey(p.Key)))
            {
                ArgeeCommunications[pair.Key] = new ArgeeCommunication(pair.Value);
            }
        }
    }

    public class ArgeeCommunication
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ArgeeCommunication));

        /// <summary>
        /// The login session of this adapter: its IP as text.
        /// </summary>
        private readonly string _sessionId;

        public ArgeeCommunication(IbtpCommunication ibtpCommunication)
        {
            IbtpCommunication = ibtpCommunication;
            _sessionId = ibtpCommunication.NetworkAdapterIp.ToString();
        }

        public enum TryToLoginResult
        {
            Valid,
            Invalid,
            ErrorResponse,
            NoAnswer
        }

        public enum TryIsLoginValidResult
        {
            NotSet,
            Valid,
            Invalid,
            NoAnswer
        }

        public event EventHandler<ArgeeDeviceEventArgs> FoundNewArgeeDeviceEventHandler;
        // Send errors are reported by the IbtpCommunication that carries the requests.
#pragma warning disable CS0067
        public event EventHandler<ErrorMessagesEventArgs> ErrorMessagesEventHandler;
#pragma warning restore CS0067
        public event NeedPasswordForArgeeDeviceEventDelegate NeedPasswordForArgeeDeviceEventHandler;

        internal IbtpCommunication IbtpCommunication { get; }

        public bool TryIsLocked(PhysicalAddress mac, IPAddress ip, out bool isLocked)
        {
            var value = Read(mac, ip, GomObjects.ArgeeLockState);
            isLocked = value != null && value.Length > 0 && value[0] == 1;
            if (value == null)
            {
                return false;
            }
            var locked = isLocked;
            RaiseFound(mac, ip, d => d.IsLocked = locked);
            return true;
        }

        /// <summary>
        /// Reads whether the program runs; true when the device answered.
        /// </summary>
        public bool GetProgramState(PhysicalAddress mac, IPAddress ip)
        {
            var value = Read(mac, ip, GomObjects.ArgeeProgramState);
            if (value == null)
            {
                return false;
            }
            RaiseFound(mac, ip, d => d.IsRunning = value.Length > 0 && value[0] == 2);
            return true;
        }

        public bool TryGetArgeeProjectTitle(PhysicalAddress mac, IPAddress ip, out string title)
        {
            title = ReadText(mac, ip, GomObjects.ArgeeProjectTitle);
            if (title == null)
            {
                return false;
            }
            var text = title;
            RaiseFound(mac, ip, d => d.ProjectTitle = text);
            return true;
        }

        public bool TryGetArgeeProgramVersion(PhysicalAddress mac, IPAddress ip, out string programVersion)
        {
            programVersion = ReadText(mac, ip, GomObjects.ArgeeProgramVersion);
            if (programVersion == null)
            {
                return false;
            }
            var number = int.TryParse(programVersion, out var n) ? n : (int?)null;
            RaiseFound(mac, ip, d => d.ProgramVersion = number);
            return true;
        }

        public bool TryGetArgeeKernelVersion(PhysicalAddress mac, IPAddress ip, out Version version)
        {
            return TryGetKernelVersion(mac, ip, GomObjects.ArgeeKernelVersion, out version);
        }

        public bool TryGetArgeeKernelVersionNew(PhysicalAddress mac, IPAddress ip, out Version version)
        {
            return TryGetKernelVersion(mac, ip, GomObjects.ArgeeKernelVersionNew, out version);
        }

        /// <summary>
        /// Whether this adapter's session is the device's current login; true when answered.
        /// </summary>
        public bool TryIsLoginValid(PhysicalAddress mac, IPAddress ip, out TryIsLoginValidResult result)
        {
            var answer = IbtpCommunication.Request(mac, ip, IbtpCommands.GomRead, GomObjects.ArgeeLoginValid, ArgeeData.WithSession(_sessionId, new byte[0]));
            if (answer == null || answer.Data.Length == 0)
            {
                result = TryIsLoginValidResult.NoAnswer;
                return false;
            }
            var valid = answer.Data[0] == IbtpStatus.Ok && answer.Data.Length > 1 && answer.Data[1] == 1;
            result = valid ? TryIsLoginValidResult.Valid : TryIsLoginValidResult.Invalid;
            return answer.Data[0] == IbtpStatus.Ok;
        }

        /// <summary>
        /// Logs in with this adapter as the session; asks NeedPasswordForArgeeDeviceEventHandler
        /// for the password when the device wants one. Sends each login up to n times while the
        /// device does not answer.
        /// </summary>
        public TryToLoginResult TryToLogIn(PhysicalAddress mac, IPAddress ip, int n)
        {
            var status = Login(mac, ip, _sessionId, "", n);
            if (status == IbtpStatus.PasswordNeeded)
            {
                var args = new NeedPasswordEventArgs(mac, ip);
                NeedPasswordForArgeeDeviceEventHandler?.Invoke(this, args);
                if (args.Password == null)
                {
                    return TryToLoginResult.Invalid;
                }
                status = Login(mac, ip, _sessionId, args.Password, n);
            }
            Log.Debug($"ARGEE login at {mac} ({ip}): status {status}");
            switch (status)
            {
                case null:
                    return TryToLoginResult.NoAnswer;
                case IbtpStatus.Ok:
                    return TryToLoginResult.Valid;
                case IbtpStatus.WrongPassword:
                case IbtpStatus.PasswordNeeded:
                    return TryToLoginResult.Invalid;
                default:
                    return TryToLoginResult.ErrorResponse;
            }
        }

        /// <summary>
        /// Sends a login request without password for the given session id; a session id that
        /// is not this adapter's ends this adapter's session. True when the device answered.
        /// </summary>
        public bool SendLoginRequest(PhysicalAddress mac, IPAddress ip, string sourceIp)
        {
            return Login(mac, ip, sourceIp, "", 1) != null;
        }

        /// <summary>
        /// Sets the write protection; when the device took it, reads the lock state again, which
        /// raises the found-device event with it.
        /// </summary>
        public bool SetLockState(PhysicalAddress mac, IPAddress ip, bool newLockState)
        {
            return Write(mac, ip, GomObjects.ArgeeSetLock, new[] { (byte)(newLockState ? 1 : 0) }) == IbtpStatus.Ok && TryIsLocked(mac, ip, out _);
        }

        /// <summary>
        /// Enables or disables the program; true when the device took it.
        /// </summary>
        public bool SetProgramState(PhysicalAddress mac, IPAddress ip, bool enable)
        {
            return Write(mac, ip, GomObjects.ArgeeSetProgramState, new[] { (byte)(enable ? 1 : 0) }) == IbtpStatus.Ok;
        }

        /// <summary>
        /// Writes a program into the device; an empty program deletes it.
        /// </summary>
        public bool WriteProgram(PhysicalAddress mac, IPAddress ip, byte[] program)
        {
            return Write(mac, ip, GomObjects.ArgeeProgramWrite, program) == IbtpStatus.Ok;
        }

        private bool TryGetKernelVersion(PhysicalAddress mac, IPAddress ip, uint gomUid, out Version version)
        {
            version = null;
            var text = ReadText(mac, ip, gomUid);
            if (text == null || !Version.TryParse(text, out version))
            {
                return false;
            }
            var kernel = version;
            RaiseFound(mac, ip, d => d.KernelVersion = kernel);
            return true;
        }

        private byte? Login(PhysicalAddress mac, IPAddress ip, string sessionId, string password, int tries)
        {
            for (var i = 0; i < tries; i++)
            {
                var answer = IbtpCommunication.Request(mac, ip, IbtpCommands.GomWrite, GomObjects.ArgeeLogin, ArgeeData.WithSession(sessionId, Encoding.UTF8.GetBytes(password)));
                if (answer != null && answer.Data.Length > 0)
                {
                    return answer.Data[0];
                }
            }
            return null;
        }

        /// <summary>
        /// The value of an ok answer to a GOM read; null when there is none.
        /// </summary>
        private byte[] Read(PhysicalAddress mac, IPAddress ip, uint gomUid)
        {
            var answer = IbtpCommunication.Request(mac, ip, IbtpCommands.GomRead, gomUid, new byte[0]);
            if (answer == null || answer.Data.Length == 0 || answer.Data[0] != IbtpStatus.Ok)
            {
                return null;
            }
            return answer.Data.Skip(1).ToArray();
        }

        private string ReadText(PhysicalAddress mac, IPAddress ip, uint gomUid)
        {
            var value = Read(mac, ip, gomUid);
            return value == null ? null : Encoding.UTF8.GetString(value);
        }

        /// <summary>
        /// The status of the answer to a GOM write under this adapter's session; null without one.
        /// </summary>
        private byte? Write(PhysicalAddress mac, IPAddress ip, uint gomUid, byte[] value)
        {
            var answer = IbtpCommunication.Request(mac, ip, IbtpCommands.GomWrite, gomUid, ArgeeData.WithSession(_sessionId, value));
            return answer != null && answer.Data.Length > 0 ? answer.Data[0] : (byte?)null;
        }

        private void RaiseFound(PhysicalAddress mac, IPAddress ip, Action<ArgeeDevice> setValue)
        {
            var device = new ArgeeDevice { MacAddress = mac, IpAddress = ip, NetworkAdapterIp = IbtpCommunication.NetworkAdapterIp };
            setValue(device);
            FoundNewArgeeDeviceEventHandler?.Invoke(this, new ArgeeDeviceEventArgs(device));
        }
    }

    /// <summary>
    /// Kept for the tool's scan sequence; the ARGEE reads run on their own threads.
    /// </summary>
    public class ArgeeScanScheduler
    {
        public void StopProcessing()
        {
            // No jobs are queued here, so there is nothing to stop.
        }
    }
}

namespace Brarivik.Argee.ProgramDownload
{
    public enum DownloadMode
    {
        LoadProgram,
        OverwriteProgram
    }
}
