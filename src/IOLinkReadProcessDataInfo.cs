/*
 * Transaction object for reading process data in one direction: MakeReadTransaction fixes the
 * communication reference and direction, internal SetDataresponse later stores the returned bytes
 * and the IO-Link error and additional codes, and callers read them back through getters.
 */
using System.Runtime.InteropServices;
using CWGenericBase;

namespace CWIoLinkCommunication
{
    /// <summary>
    /// Reads the process information
    /// </summary>
    [ComVisible(false)]
    public class IOLinkReadProcessDataInfo : BaseTransactionInfo
    {
        /// <summary>
        /// Null until SetDataresponse runs; the stored array reference is returned as it is.
        /// </summary>
        private byte[] m_DataResponse;
        //
        private int m_IoLinkErrorCode;
        private int m_IoLinkAdditionalCode;
        private enumIOLinkDirection m_IoLinkDirection;
        //
        /// <summary>
        /// Reads process data.
        /// </summary>
        /// <param name="commref"></param>
        /// <returns></returns>
        public static IOLinkReadProcessDataInfo MakeReadTransaction(string commref, enumIOLinkDirection direction)
        {
            return new IOLinkReadProcessDataInfo(commref, direction);
        }
        //
        private IOLinkReadProcessDataInfo(string commref, enumIOLinkDirection direction)
        {
            CommRef = commref;
            m_IoLinkDirection = direction;
        }
        //
        internal void SetDataresponse(byte[] dataresponse, int errorcode, int additionalcode)
        {
            // A later call replaces all three values together.
            m_DataResponse = dataresponse;
            m_IoLinkErrorCode = errorcode;
            m_IoLinkAdditionalCode = additionalcode;
        }
        /// <summary>
        /// Data in response to a previous IOLinkReadProcessDataInfo transaction.
        /// </summary>
        public byte[] DataResponse
        {
            get { return m_DataResponse; }
        }
        /// <summary>
        /// IOLink errorcode
        /// </summary>
        public int IoLinkErrorCode
        {
            get { return m_IoLinkErrorCode; }
        }
        /// <summary>
        /// IOLink additional errorcode
        /// </summary>
        public int IoLinkAdditionalCode
        {
            get { return m_IoLinkAdditionalCode; }
        }
        /// <summary>
        /// Readdirection
        /// </summary>
        public enumIOLinkDirection IoLinkDirection
        {
            get { return m_IoLinkDirection; }
        }
    }
}
