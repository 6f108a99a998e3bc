using System;
using System.Runtime.InteropServices;

namespace Norreren.PELTERIA.Shared
{
    /// <summary>
    /// Service control manager functions of advapi32/kernel32 (Windows only; on other systems the
    /// calls throw DllNotFoundException/EntryPointNotFoundException).
    /// </summary>
    public sealed class ModulAPI
    {
        private ModulAPI()
        {
        }

        public enum ServiceControlManagerType
        {
            SC_MANAGER_ALL_ACCESS = 0xF003F
        }

        public enum ACCESS_TYPE
        {
            SERVICE_ALL_ACCESS = 0xF01FF
        }

        public enum ServiceType
        {
            SERVICE_NO_CHANGE = -1
        }

        public enum InfoLevel
        {
            SERVICE_CONFIG_FAILURE_ACTIONS = 2
        }

        public enum SC_ACTION_TYPE
        {
            SC_ACTION_NONE = 0,
            SC_ACTION_RESTART = 1
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SC_ACTION
        {
            public SC_ACTION_TYPE SCActionType;
            public int Delay;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SERVICE_FAILURE_ACTIONS
        {
            public int dwResetPeriod;
            public string lpRebootMsg;
            public string lpCommand;
            public int cActions;
            public int lpsaActions;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi)]
        public static extern int OpenSCManagerA(string lpMachineName, string lpDatabaseName, ServiceControlManagerType dwDesiredAccess);

        [DllImport("advapi32.dll")]
        public static extern int LockServiceDatabase(int hSCManager);

        [DllImport("advapi32.dll")]
        public static extern bool UnlockServiceDatabase(int hSCManager);

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi)]
        public static extern int OpenServiceA(int hSCManager, string lpServiceName, ACCESS_TYPE dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi)]
        public static extern bool ChangeServiceConfigA(int hService, ServiceType dwServiceType, int dwStartType,
            int dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, int lpdwTagId,
            string lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi)]
        public static extern bool ChangeServiceConfig2A(int hService, InfoLevel dwInfoLevel,
            [MarshalAs(UnmanagedType.Struct)] ref SERVICE_FAILURE_ACTIONS lpInfo);

        [DllImport("advapi32.dll")]
        public static extern bool CloseServiceHandle(int hSCObject);

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr destination, SC_ACTION[] source, int length);
    }
}
