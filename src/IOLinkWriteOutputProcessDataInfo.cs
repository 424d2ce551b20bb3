using System.Runtime.InteropServices;
using CWGenericBase;

namespace CWIoLinkCommunication
{
    /// <summary>
    /// Writes the output process data
    /// </summary>
    [ComVisible(false)]
    public class IOLinkWriteOutputProcessDataInfo : BaseTransactionInfo
    {
        /// <summary>
        /// Sent as pdValid="1" or "0", not as true/false.
        /// </summary>
        private bool m_PDValid;
        private byte[] m_DataRequest;
        //
        private int m_IoLinkErrorCode;
        private int m_IoLinkAdditionalCode;
        //
        /// <summary>
        /// Writes process data.
        /// </summary>
        /// <param name="commref"></param>
        /// <returns></returns>
        public static IOLinkWriteOutputProcessDataInfo MakeWriteTransaction(string commref, bool pvalid, byte[] datarequest)
        {
            return new IOLinkWriteOutputProcessDataInfo(commref, pvalid, datarequest);
        }
        //
        private IOLinkWriteOutputProcessDataInfo(string commref, bool pvalid, byte[] datarequest)
        {
            CommRef = commref;
            m_PDValid = pvalid;
            // Stored as given. Unlike IOLinkWriteTransactionInfo, a null array is not replaced
            // with an empty one.
            m_DataRequest = datarequest;
        }
        //
        internal void SetDataresponse(int errorcode, int additionalcode)
        {
            m_IoLinkErrorCode = errorcode;
            m_IoLinkAdditionalCode = additionalcode;
        }
        /// <summary>
        /// Data is valid or not
        /// </summary>
        public bool PDValid
        {
            get { return m_PDValid; }
            // The setters allow changes after creation. Only the values present when the request
            // is converted are sent.
            set { m_PDValid = value; }
        }
        /// <summary>
        /// Process data to be written.
        /// </summary>
        public byte[] DataRequest
        {
            get { return m_DataRequest; }
            set { m_DataRequest = value; }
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
        //
    }
}
