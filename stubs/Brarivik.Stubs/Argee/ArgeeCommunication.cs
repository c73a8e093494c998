// Stand-in for the maker's ARGEE library: ARGEE program state and login through GOM reads and
// writes of the adapter's IBTP communication.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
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

    public class ArgeeCommunicationManager
    {
        public ArgeeCommunicationManager(Dictionary<IPAddress, IbtpCommunication> ibtpCommunications)
        {
            throw new NotImplementedException();
        }

        public Dictionary<IPAddress, ArgeeCommunication> ArgeeCommunications { get; } = new Dictionary<IPAddress, ArgeeCommunication>();

        public void UpdateArgeeCommunicationList(Dictionary<IPAddress, IbtpCommunication> ibtpCommunications)
        {
            throw new NotImplementedException();
        }
    }

    public class ArgeeCommunication
    {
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
        public event EventHandler<ErrorMessagesEventArgs> ErrorMessagesEventHandler;
        public event NeedPasswordForArgeeDeviceEventDelegate NeedPasswordForArgeeDeviceEventHandler;

        public bool TryIsLocked(PhysicalAddress mac, IPAddress ip, out bool isLocked)
        {
            throw new NotImplementedException();
        }

        public bool GetProgramState(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public bool TryGetArgeeProjectTitle(PhysicalAddress mac, IPAddress ip, out string title)
        {
            throw new NotImplementedException();
        }

        public bool TryGetArgeeProgramVersion(PhysicalAddress mac, IPAddress ip, out string programVersion)
        {
            throw new NotImplementedException();
        }

        public bool TryGetArgeeKernelVersion(PhysicalAddress mac, IPAddress ip, out Version version)
        {
            throw new NotImplementedException();
        }

        public bool TryGetArgeeKernelVersionNew(PhysicalAddress mac, IPAddress ip, out Version version)
        {
            throw new NotImplementedException();
        }

        public bool TryIsLoginValid(PhysicalAddress mac, IPAddress ip, out TryIsLoginValidResult result)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Logs in with this adapter as the session; asks NeedPasswordForArgeeDeviceEventHandler
        /// for the password when the device wants one. Tries up to n times while the device
        /// answers that another application is logged in.
        /// </summary>
        public TryToLoginResult TryToLogIn(PhysicalAddress mac, IPAddress ip, int n)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends a login request without password for the given session id; a session id that
        /// is not this adapter's ends this adapter's session.
        /// </summary>
        public bool SendLoginRequest(PhysicalAddress mac, IPAddress ip, string sourceIp)
        {
            throw new NotImplementedException();
        }

        public bool SetLockState(PhysicalAddress mac, IPAddress ip, bool newLockState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enables or disables the program; true when the device took it.
        /// </summary>
        public bool SetProgramState(PhysicalAddress mac, IPAddress ip, bool enable)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes a program into the device; an empty program deletes it.
        /// </summary>
        public bool WriteProgram(PhysicalAddress mac, IPAddress ip, byte[] program)
        {
            throw new NotImplementedException();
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
