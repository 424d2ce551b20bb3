// Stand-in for the DTM framework's namespace FSSOFT.DTM.Communication, which cannot be had here:
// only the members that CWIoLinkCommunication uses.
using System;
using System.Xml;
using CWBaseDefinitions;
using CWGenericBase;

namespace FSSOFT.DTM.Communication
{
    /// <summary>
    /// Turns transactions into the documents of a protocol and its answers back into data.
    /// </summary>
    public abstract class BaseXMLConverter
    {
        /// <summary>
        /// The transaction engine that uses this converter.
        /// </summary>
        public CWCommModule CommModule { get; set; }
        //
        /// <summary>
        /// Protocol ID.
        /// </summary>
        public abstract string ProtocolId();
        /// <summary>
        /// Connect document.
        /// </summary>
        public abstract string ConnectRequest();
        /// <summary>
        /// Disconnect document.
        /// </summary>
        public abstract string DisconnectRequest();
        /// <summary>
        /// Connect answer document.
        /// </summary>
        public abstract string ConvertConnectResponse(bool bResult, BaseConnectInfo CInfo);
        /// <summary>
        /// Disconnect answer document.
        /// </summary>
        public abstract string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo);
        /// <summary>
        /// Takes a failed transaction.
        /// </summary>
        public abstract bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error);
        /// <summary>
        /// Writes the request document of a transaction.
        /// </summary>
        public abstract bool ConvertTransactionRequest(BaseTransactionInfo TInfo);
        /// <summary>
        /// Reads the answer document of a transaction.
        /// </summary>
        public abstract bool ConvertIFdtCommunicationEvent_OnTransactionResponse(BaseTransactionInfo TInfo);
        /// <summary>
        /// Communication reference of a request document.
        /// </summary>
        public abstract string GetCommRefInTransaction(string strXMLTransactionDoc);
        /// <summary>
        /// Transaction of a request from a child channel.
        /// </summary>
        public abstract BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc);
        /// <summary>
        /// Answer to a child channel.
        /// </summary>
        public abstract bool ConvertTransactionResponse(BaseTransactionInfo TInfo);
    }

    /// <summary>
    /// XPath over a document: prefix x for its own namespace, fdt for the FDT data types.
    /// </summary>
    public class XmlSeeker
    {
        private XmlDocument m_Document = new XmlDocument();
        private XmlNamespaceManager m_Namespaces;
        //
        /// <summary>
        /// Loads the document; one that does not parse finds nothing.
        /// </summary>
        public XmlSeeker(string xml)
        {
            try
            {
                m_Document.LoadXml(xml);
                m_Namespaces = new XmlNamespaceManager(m_Document.NameTable);
                m_Namespaces.AddNamespace("x", m_Document.DocumentElement.NamespaceURI);
                m_Namespaces.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
            }
            catch (XmlException)
            {
                m_Document = null;
            }
        }
        //
        /// <summary>
        /// The first node found, or null.
        /// </summary>
        public XmlNode SelectSingleNode(string xpath)
        {
            return m_Document == null ? null : m_Document.SelectSingleNode(xpath, m_Namespaces);
        }
    }

    /// <summary>
    /// Validates the device after a connect.
    /// </summary>
    public abstract class ConnectValidator : IDisposable
    {
        private bool m_Disposed = false;
        //
        /// <summary>
        /// Validator for a DTM.
        /// </summary>
        public ConnectValidator(CWBaseDTM dtm)
        {
        }
        //
        /// <summary>
        /// Releases what the validator holds.
        /// </summary>
        protected abstract bool Dispose(bool disposing);
        //
        /// <summary>
        /// Disposes once.
        /// </summary>
        public void Dispose()
        {
            if (!m_Disposed)
            {
                Dispose(true);
                m_Disposed = true;
            }
        }
        //
        /// <summary>
        /// True once disposed.
        /// </summary>
        protected bool IsDisposed
        {
            get { return m_Disposed; }
        }
        //
        /// <summary>
        /// True when the validation passed.
        /// </summary>
        public bool IsValid { get; private set; }
        //
        /// <summary>
        /// The transactions that validate the device.
        /// </summary>
        public abstract TransactionQueue GetValidationTransactions();
        /// <summary>
        /// Called when the transactions are done.
        /// </summary>
        public abstract void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState);
        /// <summary>
        /// Called with each answered transaction.
        /// </summary>
        public abstract void OnTransactionResponse(BaseTransactionInfo TInfo);
        //
        /// <summary>
        /// Sets the result of the validation.
        /// </summary>
        protected void OnValidateFinished(bool valid)
        {
            IsValid = valid;
        }
    }
}
