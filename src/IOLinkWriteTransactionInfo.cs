/*
 * Describes a write of data to an index and subindex, with a separate request subindex that
 * defaults to the write subindex, and later receives the IO-Link error and additional codes. One
 * factory takes raw bytes and an optional request subindex; the other encodes a string as UTF-8
 * and always uses the write subindex. Null bytes become an empty array, so DataRequest is non-null
 * after construction, although its setter can still assign null.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using CWGenericBase;

namespace CWIoLinkCommunication
{
    /// <summary>
    /// Write data to io-link device.
    /// </summary>
    [ComVisible(false)]
    public class IOLinkWriteTransactionInfo : BaseTransactionInfo
    {
        private ushort m_WriteIndex;
        private byte m_WriteSubIndex;
        private byte m_RequestSubIndex;
        private byte[] m_DataRequest;
        //
        private int m_IoLinkErrorCode;
        private int m_IoLinkAdditionalCode;
        //

        /// <summary>
        /// Writes data on a specified index.
        /// </summary>
        /// <param name="commref"></param>
        /// <param name="writeindex">"index"</param>
        /// <param name="writesubindex">"subindex"</param>
        /// <param name="datarequest"></param>
        /// <returns></returns>
        public static IOLinkWriteTransactionInfo MakeWriteTransaction(string commref, ushort writeindex, byte writesubindex, byte[] datarequest, byte? requestsubindex = null)
        {
            // Leaving requestsubindex null makes it equal to writesubindex in the constructor.
            return new IOLinkWriteTransactionInfo(commref, writeindex, writesubindex, datarequest, requestsubindex);
        }
        //
        /// <summary>
        /// Writes data on a specified index.
        /// </summary>
        /// <param name="commref"></param>
        /// <param name="writeindex">"index"</param>
        /// <param name="writesubindex">"subindex"</param>
        /// <param name="datarequest"></param>
        /// <returns></returns>
        public static IOLinkWriteTransactionInfo MakeWriteTransaction(string commref, ushort writeindex, byte writesubindex, string datarequest)
        {
            // The string is encoded as UTF-8 without a byte order mark: "AB" gives {0x41, 0x42},
            // and a non-ASCII character such as "é" takes two bytes. A null string makes GetBytes
            // throw.
            UTF8Encoding enc = new UTF8Encoding();
            return new IOLinkWriteTransactionInfo(commref, writeindex, writesubindex, enc.GetBytes(datarequest), null);
        }
        //
        private IOLinkWriteTransactionInfo(string commref, ushort writeindex, byte writesubindex, byte[] writerequest, byte? requestsubindex = null)
        {
            CommRef = commref;
            m_WriteIndex = writeindex;
            m_WriteSubIndex = writesubindex;
            // With writesubindex 3, a null requestsubindex gives 3, while a requestsubindex of 5
            // gives 5.
            if (requestsubindex == null)
            {
                m_RequestSubIndex = m_WriteSubIndex;
            }
            else
            {
                m_RequestSubIndex = (byte)requestsubindex;
            }
            // A missing payload is stored as an empty array so that later code can read the length
            // without a null check.
            if (writerequest == null)
                m_DataRequest = new byte[0];
            else
                m_DataRequest = writerequest;
        }
        //
        internal void SetDataresponse(int errorcode, int additionalcode)
        {
            // A write returns no data, only the two codes.
            m_IoLinkErrorCode = errorcode;
            m_IoLinkAdditionalCode = additionalcode;
        }
        /// <summary>
        /// "index"
        /// </summary>
        public ushort WriteIndex
        {
            get { return m_WriteIndex; }
        }
        /// <summary>
        /// "subindex"
        /// </summary>
        public byte WriteSubIndex
        {
            get { return m_WriteSubIndex; }
        }
        /// <summary>
        /// Read index, if not the same as Write Index.
        /// </summary>
        public byte RequestSubIndex
        {
            get { return m_RequestSubIndex; }
        }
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
    }
}
