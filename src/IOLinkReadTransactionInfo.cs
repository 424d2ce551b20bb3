/*
 * Describes one read of an index and subindex and carries its result. The factories set an upload
 * flag, true unless given. Internal SetDataresponse stores the response bytes and error codes.
 * DataResponseString and DataResponseByte give text and first-byte views that fall back to "" and
 * 0 when there is no data. IOLinkConnectValidator queues these for CINDEX_STANDARD and dispatches
 * responses by ReadIndex.
 */
using System.Runtime.InteropServices;
using System.Text;
using CWGenericBase;

namespace CWIoLinkCommunication
{
    /// <summary>
    /// Reads data from io-link device.
    /// </summary>
    [ComVisible(false)]
    public class IOLinkReadTransactionInfo : BaseTransactionInfo
    {
        private ushort m_ReadIndex;
        private byte m_ReadSubIndex;
        private byte[] m_DataResponse;
        //
        private int m_IoLinkErrorCode;
        private int m_IoLinkAdditionalCode;
        //
        /// <summary>
        /// Reads data on a specified index.
        /// </summary>
        /// <param name="commref"></param>
        /// <param name="readindex">"index"</param>
        /// <param name="readsubindex">"subindex"</param>
        /// <returns></returns>
        public static IOLinkReadTransactionInfo MakeReadTransaction(string commref, ushort readindex, byte readsubindex)
        {
            // This overload always passes an upload flag of true.
            return new IOLinkReadTransactionInfo(commref, readindex, readsubindex, true);
        }
        public static IOLinkReadTransactionInfo MakeReadTransaction(string commref, ushort readindex, byte readsubindex, bool uploadflag)
        {
            return new IOLinkReadTransactionInfo(commref, readindex, readsubindex, uploadflag);
        }
        /// <summary>
        /// The initializer is always overwritten by the constructor's uploadflag argument.
        /// </summary>
        bool m_UploadFlag = true;
        private IOLinkReadTransactionInfo(string commref, ushort readindex, byte readsubindex, bool uploadflag) 
        {
            CommRef = commref;
            m_ReadIndex = readindex;
            m_ReadSubIndex = readsubindex;
            m_UploadFlag = uploadflag;
        }
        //
        internal void SetDataresponse(byte[] dataresponse, int errorcode, int additionalcode)
        {
            // A later call replaces the response bytes and both codes.
            m_DataResponse = dataresponse;
            m_IoLinkErrorCode = errorcode;
            m_IoLinkAdditionalCode = additionalcode;
        }
        /// <summary>
        /// "index"
        /// </summary>
        public ushort ReadIndex
        {
            get { return m_ReadIndex; }
        }
        /// <summary>
        /// "subindex"
        /// </summary>
        public byte ReadSubIndex
        {
            get { return m_ReadSubIndex; }
        }
        public byte[] DataResponse
        {
            get { return m_DataResponse; }
        }
        
        /// <summary>
        /// Data in response to a previous IOLinkReadTransactionInfo transaction as string.
        /// </summary>
        public string DataResponseString
        {
            get
            {
            	string res = "";
                // Null or empty data gives "". UTF-8 decoding does not stop at zero bytes, unlike
                // CToolFunctions.ByteToString, so padding NULs stay in the string.
                if (m_DataResponse != null && m_DataResponse.Length > 0)
                {
                    UTF8Encoding enc = new UTF8Encoding();
                    res = enc.GetString(m_DataResponse);
                }
                return res;
            }
        }
        //
        public byte DataResponseByte
        {
            get
            {
            	byte res = 0;
                // Only the first byte is returned; a missing response also gives 0, so a real zero
                // byte looks the same as no data.
                if (m_DataResponse != null && m_DataResponse.Length > 0)
                {
                    res = m_DataResponse[0];
                }
                return res;
            }
        }
        /// <summary>
        /// Upload flag - true from caller, false from device when index upoad completed
        /// </summary>
        public bool UploadFlag
        {
            get { return m_UploadFlag; }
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
