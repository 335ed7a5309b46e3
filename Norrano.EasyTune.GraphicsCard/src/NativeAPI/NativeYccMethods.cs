using System.Runtime.InteropServices;

namespace Norrano.NativeAPI
{
    /// <summary>
    /// Port I/O through the driver library: writes and reads one dword at an I/O port.
    /// </summary>
    internal static class NativeYccMethods
    {
        #region Method(s)
        [DllImport("NativeYcc.dll")]
        public static extern void gb_outpd(ushort port, uint dword);

        [DllImport("NativeYcc.dll")]
        public static extern uint gb_inpd(ushort port);
        #endregion
    }
}
