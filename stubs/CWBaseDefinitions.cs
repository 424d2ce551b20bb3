// Stand-in for the DTM framework's namespace CWBaseDefinitions, which cannot be had here:
// only the members that CWIoLinkCommunication uses.
using System;

namespace CWBaseDefinitions
{
    /// <summary>
    /// Communication errors of an FDT answer; UNKNOWN means that no error was found.
    /// </summary>
    public enum COMMUNICATION_ERROR
    {
        UNKNOWN,
        CE_ABORTED,
        CE_BUSY,
        CE_INVALID_COMMUNICATIONREFERENCE,
        CE_NO_CONNECTION,
        CE_NO_PARALLEL_SERVICES,
        CE_NO_PENDING_REQUEST,
        CE_TIMEOUT,
        CE_DTMSPECIFIC,
        CE_UNEXPECTED
    }

    /// <summary>
    /// State of a transaction block.
    /// </summary>
    public enum TBLOCK_STATE
    {
        TBSTATE_FINISHED
    }

    /// <summary>
    /// Conversions between bytes and the FDT bin.hex text.
    /// </summary>
    public static class BaseFunctions
    {
        /// <summary>
        /// Two upper-case hex digits a byte, no separator; "" for none.
        /// </summary>
        public static string ConvertByteArrayToString(byte[] data)
        {
            return data == null ? "" : Convert.ToHexString(data);
        }
        //
        /// <summary>
        /// The bytes of a bin.hex text.
        /// </summary>
        public static byte[] ConvertStringToByteArray(string data)
        {
            return Convert.FromHexString(data);
        }
    }
}
