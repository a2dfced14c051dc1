/*
 * Turns off WOW64 file system redirection for a using scope, so a 32-bit process reaches the real
 * System32, and restores it on Dispose. On a 32-bit OS both steps do nothing. Redirection is per
 * thread, so the scope only covers work on the constructing thread.
 */
using System;
using System.Runtime.InteropServices;
using NLog;

namespace QUALARA.Common.Util
{
    public class Wow64FsRedirectionDisabler : IDisposable
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        /// <summary>
        /// This holds the previous redirection state from the disable call; Dispose passes it back
        /// to restore that state.
        /// </summary>
        private readonly IntPtr _wow64Value = IntPtr.Zero;
        private readonly ILogger _logger;

        public Wow64FsRedirectionDisabler(ILogger logger)
        {
            _logger = logger;
            if (Environment.Is64BitOperatingSystem == false)
                return;

            Wow64DisableWow64FsRedirection(ref _wow64Value);
            _logger?.Debug($"Wow64FsRedirection is now disabled ({_wow64Value})");
        }

        public void Dispose()
        {
            if (Environment.Is64BitOperatingSystem == false)
                return;

            Wow64RevertWow64FsRedirection(_wow64Value);
            _logger?.Debug($"Wow64FsRedirection is now reverted ({_wow64Value})");
        }
    }
}
