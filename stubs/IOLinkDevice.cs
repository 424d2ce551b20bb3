// Stand-in for an IO-Link master port with one device, which this machine does not have:
// answers the FDT IO-Link communication documents from its own state.
using System;
using System.Collections.Generic;
using System.Xml;
using CWBaseDefinitions;
using CWGenericBase;

namespace IOLinkMaster
{
    /// <summary>
    /// An IO-Link master port with one device, as the parent channel of a DTM.
    /// </summary>
    public class IOLinkDevice : IFdtCommunication
    {
        private const string CFDT_NAMESPACE = "x-schema:FDTDataTypesSchema.xml";
        private const string CCODES_OK = " errorCode=\"0\" additionalCode=\"0\"";
        //
        private Dictionary<string, byte[]> m_Parameters = new Dictionary<string, byte[]>();
        private string m_CommunicationReference = "";
        private bool m_Subscribed = false;
        private string m_Events = "";
        private byte[] m_ProcessDataOut = new byte[0];
        private bool m_ProcessDataOutValid = false;
        //
        /// <summary>
        /// Input process data, set by the host.
        /// </summary>
        public byte[] ProcessDataIn = new byte[0];
        //
        /// <summary>
        /// A device whose direct parameter page 1 (index 0) holds the vendor and device IDs.
        /// </summary>
        public IOLinkDevice(ushort vendorId, uint deviceId)
        {
            byte[] page = new byte[16];
            page[7] = (byte)(vendorId >> 8);
            page[8] = (byte)vendorId;
            page[9] = (byte)(deviceId >> 16);
            page[10] = (byte)(deviceId >> 8);
            page[11] = (byte)deviceId;
            SetParameter(0, 0, page);
        }
        //
        /// <summary>
        /// Sets a parameter of the device.
        /// </summary>
        public void SetParameter(ushort index, byte subIndex, byte[] data)
        {
            m_Parameters[index + "/" + subIndex] = data;
        }
        //
        /// <summary>
        /// Raises an event; kept only while subscribed.
        /// </summary>
        public void RaiseEvent(string instance, string type, string mode, string eventErrorCode)
        {
            if (m_Subscribed)
                m_Events += "<Event instance=\"" + instance + "\" type=\"" + type + "\" mode=\"" + mode + "\" eventErrorCode=\"" + eventErrorCode + "\"/>";
        }
        //
        /// <summary>
        /// Connects with a new communication reference.
        /// </summary>
        public string ConnectRequest(string xml)
        {
            m_CommunicationReference = Guid.NewGuid().ToString();
            return Answer("<ConnectResponse communicationReference=\"" + m_CommunicationReference + "\"/>");
        }
        //
        /// <summary>
        /// Disconnects.
        /// </summary>
        public string DisconnectRequest(string xml)
        {
            string answer = TransactionRequest(xml);
            m_CommunicationReference = "";
            m_Subscribed = false;
            m_Events = "";
            return answer;
        }
        //
        /// <summary>
        /// Answers one request document.
        /// </summary>
        public string TransactionRequest(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement request = (XmlElement)doc.DocumentElement.FirstChild;
            if (m_CommunicationReference == "" || request.GetAttribute("communicationReference") != m_CommunicationReference)
                return Answer("<fdt:CommunicationError communicationError=\"invalidCommunicationReference\"/>");
            //
            string head = " communicationReference=\"" + m_CommunicationReference + "\"";
            XmlElement data = request["CommunicationData", CFDT_NAMESPACE];
            byte[] requestData = data == null ? null : BaseFunctions.ConvertStringToByteArray(data.GetAttribute("byteArray"));
            switch (request.LocalName)
            {
                case "ReadRequest":
                    byte[] value;
                    if (!m_Parameters.TryGetValue(Key(request), out value))
                        return Answer("<ReadResponse" + head + Address(request) + " errorCode=\"128\" additionalCode=\"17\"/>");
                    return Answer("<ReadResponse" + head + Address(request) + CCODES_OK + ">" + Data(value) + "</ReadResponse>");
                case "WriteRequest":
                    // Any write is stored under its index, whatever the index, unlike a real
                    // IO-Link device, which refuses writes to indices it does not have or that are
                    // read-only.
                    m_Parameters[Key(request)] = requestData;
                    return Answer("<WriteResponse" + head + Address(request) + CCODES_OK + "/>");
                case "ReadProcessDataRequest":
                    bool input = request.GetAttribute("direction") == "input";
                    return Answer("<ReadProcessDataResponse" + head + " direction=\"" + request.GetAttribute("direction") + "\" pdValid=\"" + (input || m_ProcessDataOutValid ? "1" : "0") + "\"" + CCODES_OK + ">"
                                  + Data(input ? ProcessDataIn : m_ProcessDataOut) + "</ReadProcessDataResponse>");
                case "WriteOutputProcessDataRequest":
                    m_ProcessDataOut = requestData;
                    m_ProcessDataOutValid = request.GetAttribute("pdValid") == "1";
                    return Answer("<WriteOutputProcessDataResponse" + head + CCODES_OK + "/>");
                case "SubscribeRequest":
                case "UnsubscribeRequest":
                    m_Subscribed = request.LocalName == "SubscribeRequest";
                    m_Events = "";
                    break;
                case "AppearedEventsRequest":
                    string events = m_Events;
                    m_Events = "";
                    return Answer("<AppearedEventsResponse" + head + " validInput=\"1\" validOutput=\"" + (m_ProcessDataOutValid ? "1" : "0") + "\">" + events + "</AppearedEventsResponse>");
            }
            return Answer("<" + request.LocalName.Replace("Request", "Response") + head + "/>");
        }
        //
        private static string Key(XmlElement request)
        {
            return ushort.Parse(request.GetAttribute("index")) + "/" + byte.Parse(request.GetAttribute("subIndex"));
        }
        //
        private static string Address(XmlElement request)
        {
            return " index=\"" + request.GetAttribute("index") + "\" subIndex=\"" + request.GetAttribute("subIndex") + "\"";
        }
        //
        private static string Data(byte[] data)
        {
            return "<fdt:CommunicationData byteArray=\"" + BaseFunctions.ConvertByteArrayToString(data) + "\"/>";
        }
        //
        private static string Answer(string body)
        {
            return "<FDT xmlns=\"x-schema:FDTIOLinkCommunicationSchema.xml\" xmlns:fdt=\"" + CFDT_NAMESPACE + "\">" + body + "</FDT>";
        }
    }
}
