// Stand-in for the DTM framework's namespace CWGenericBase, which cannot be had here:
// only the members that CWIoLinkCommunication uses. CWCommModule is a plain synchronous
// transaction engine that sends each document to the parent channel (IFdtCommunication).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CWBaseDefinitions;
using FSSOFT.DTM.Communication;

namespace CWGenericBase
{
    /// <summary>
    /// One transaction: the request document, the answer document and the error found in it.
    /// </summary>
    public class BaseTransactionInfo
    {
        /// <summary>
        /// Communication reference of the connection.
        /// </summary>
        public string CommRef { get; set; }
        /// <summary>
        /// Request document.
        /// </summary>
        public string FieldbusFrameRequest { get; set; }
        /// <summary>
        /// Answer document.
        /// </summary>
        public string FieldbusFrameResponse { get; set; }
        /// <summary>
        /// Communication error of the answer.
        /// </summary>
        public COMMUNICATION_ERROR CommunicationError { get; set; }
    }

    /// <summary>
    /// Connect information (unused here).
    /// </summary>
    public class BaseConnectInfo
    {
    }

    /// <summary>
    /// Communication channel (unused here).
    /// </summary>
    public class CWChannel
    {
    }

    /// <summary>
    /// Tracer (unused here).
    /// </summary>
    public class CWTracer
    {
    }

    /// <summary>
    /// Transaction block (unused here).
    /// </summary>
    public class TransactionBlock
    {
    }

    /// <summary>
    /// Queue of transactions.
    /// </summary>
    public class TransactionQueue : Queue<BaseTransactionInfo>
    {
    }

    /// <summary>
    /// Receives the answer of a transaction.
    /// </summary>
    public interface ITransactionCallback
    {
        /// <summary>
        /// Called with the answered transaction.
        /// </summary>
        void OnTransactionResponse(BaseTransactionInfo TInfo);
    }

    /// <summary>
    /// The parent channel: takes a request document and gives the answer document.
    /// </summary>
    public interface IFdtCommunication
    {
        /// <summary>
        /// Connects.
        /// </summary>
        string ConnectRequest(string xml);
        /// <summary>
        /// Runs one transaction.
        /// </summary>
        string TransactionRequest(string xml);
        /// <summary>
        /// Disconnects.
        /// </summary>
        string DisconnectRequest(string xml);
    }

    /// <summary>
    /// Labels from an ini file of [SCOPE] sections with entry=text lines.
    /// </summary>
    public class PacResource
    {
        private Dictionary<string, string> m_Labels = new Dictionary<string, string>();
        //
        /// <summary>
        /// Reads the ini file.
        /// </summary>
        public PacResource(string iniFile)
        {
            string scope = "";
            foreach (string line in File.ReadAllLines(iniFile))
            {
                string text = line.Trim();
                int pos = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                    scope = text.Substring(1, text.Length - 2);
                else if (pos > 0)
                    m_Labels[scope + "|" + text.Substring(0, pos)] = text.Substring(pos + 1);
            }
        }
        //
        /// <summary>
        /// The text of an entry in a scope, or null.
        /// </summary>
        public string GetResourceLabel(string scope, string entry)
        {
            string text;
            return m_Labels.TryGetValue(scope + "|" + entry, out text) ? text : null;
        }
        //
        /// <summary>
        /// The text of an entry in scope GLOBAL, or null.
        /// </summary>
        public string GetResourceLabel(string entry)
        {
            return GetResourceLabel("GLOBAL", entry);
        }
    }

    /// <summary>
    /// Events of the DTM towards the frame application.
    /// </summary>
    public class CWDtmEvents
    {
        /// <summary>
        /// The error messages shown so far.
        /// </summary>
        public List<string> ErrorMessages = new List<string>();
        //
        /// <summary>
        /// Shows an error message.
        /// </summary>
        public void OnErrorMessage(string message)
        {
            Console.Error.WriteLine(message);
            ErrorMessages.Add(message);
        }
    }

    /// <summary>
    /// Transaction engine: sends the converter's documents to the channel.
    /// </summary>
    public class CWCommModule
    {
        private BaseXMLConverter m_Converter;
        private IFdtCommunication m_Channel;
        private string m_CommunicationReference = "";
        //
        /// <summary>
        /// Engine for a converter on a channel.
        /// </summary>
        public CWCommModule(BaseXMLConverter converter, IFdtCommunication channel)
        {
            m_Converter = converter;
            m_Channel = channel;
        }
        //
        /// <summary>
        /// Reference of the connection, "" while not connected.
        /// </summary>
        public string CommunicationReference
        {
            get { return m_CommunicationReference; }
        }
        //
        /// <summary>
        /// Connects and, with a validator, validates the device.
        /// </summary>
        public bool Connect(ConnectValidator validator)
        {
            XmlSeeker answer = new XmlSeeker(m_Channel.ConnectRequest(m_Converter.ConnectRequest()));
            XmlNode node = answer.SelectSingleNode("//x:FDT/x:ConnectResponse/@communicationReference");
            if (node == null)
                return false;
            m_CommunicationReference = node.Value;
            if (validator == null)
                return true;
            foreach (BaseTransactionInfo info in validator.GetValidationTransactions())
            {
                TransactionRequest(info);
                validator.OnTransactionResponse(info);
            }
            validator.OnTransactionBlockStateChange(new TransactionBlock(), TBLOCK_STATE.TBSTATE_FINISHED);
            return validator.IsValid;
        }
        //
        /// <summary>
        /// Runs one transaction; true when the converter accepts the answer.
        /// </summary>
        public bool TransactionRequest(BaseTransactionInfo TInfo)
        {
            if (!m_Converter.ConvertTransactionRequest(TInfo))
                return false;
            TInfo.FieldbusFrameResponse = m_Channel.TransactionRequest(TInfo.FieldbusFrameRequest);
            return m_Converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(TInfo);
        }
        //
        /// <summary>
        /// Disconnects.
        /// </summary>
        public void DisconnectRequest()
        {
            m_Channel.DisconnectRequest(m_Converter.DisconnectRequest());
            m_CommunicationReference = "";
        }
    }

    /// <summary>
    /// The device DTM: name, labels, events and transaction engine.
    /// </summary>
    public class CWBaseDTM
    {
        /// <summary>
        /// DTM for a device, with its labels, converter and parent channel.
        /// </summary>
        public CWBaseDTM(string dtmDeviceName, PacResource resource, BaseXMLConverter converter, IFdtCommunication channel)
        {
            DtmDeviceName = dtmDeviceName;
            Resource = resource;
            Events = new CWDtmEvents();
            CommModule = new CWCommModule(converter, channel);
            converter.CommModule = CommModule;
        }
        /// <summary>
        /// Device name.
        /// </summary>
        public string DtmDeviceName { get; private set; }
        /// <summary>
        /// Labels.
        /// </summary>
        public PacResource Resource { get; private set; }
        /// <summary>
        /// Events.
        /// </summary>
        public CWDtmEvents Events { get; private set; }
        /// <summary>
        /// Transaction engine.
        /// </summary>
        public CWCommModule CommModule { get; private set; }
    }
}
