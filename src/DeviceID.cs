/*
 * Builds a short hexadecimal identifier from the platform's GetDeviceUniqueID. The application
 * string given to the constructor is passed as application data, so each string yields its own
 * identifier.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace FTouchSL
{
    /// <summary>
    /// Class to handle the unique id of the device
    /// </summary>
    public class DeviceID
    {
        #region P/Invoke Calls

        [DllImport("coredll.dll", EntryPoint="GetDeviceUniqueID")]
        private static extern int GetDeviceUniqueID([In, Out]byte[] appdata, int
            cbApplictionData, int dwDeviceIDVersion, [In, Out]byte[] deviceIDOuput, out uint
            pcbDeviceIDOutput);

        #endregion

        #region Fields

        private int applicationDataSize;
        private byte[] applicationData;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="applicationString">String to use within the id.</param>
        public DeviceID(string applicationString)
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            // ASCII uses one byte per character, so the count equals the string length.
            this.applicationDataSize = asciiEncoding.GetByteCount(applicationString);
            this.applicationData = asciiEncoding.GetBytes(applicationString);
        }

        #endregion

        /// <summary>
        /// Get the unique id
        /// </summary>
        public string GetDeviceID()
        {
            uint outDataSize = 4;
            byte[] deviceOutput = new Byte[outDataSize];

            // Only the first four bytes of the output are used; where the call fails there is no
            // identifier.
            if (GetDeviceUniqueID(this.applicationData, this.applicationDataSize, 1, deviceOutput, out outDataSize) != 0)
                return String.Empty;

            // The bytes are written in reverse order as uppercase two-digit hex, so bytes 12 34 56
            // 78 give "78563412".
            return String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", deviceOutput[3], deviceOutput[2],
                deviceOutput[1], deviceOutput[0]);
        }
    }
}
