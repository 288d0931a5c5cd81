using System.Runtime.InteropServices;

namespace CLIDelegate
{
    /// <summary>
    /// 托管类
    /// </summary>
    public class MenuShell
    {
        /// <summary>
        /// Flag is marshaled as a one-byte bool rather than the four-byte default.
        /// </summary>
        public delegate void DELEGATECALLBACKFUN(string Path, [MarshalAs(UnmanagedType.U1)] bool Flag);
        public delegate void DELEGAEMENUHIT(string ItemName);
    }
}
