/*
 * Builds the XML request documents for IO-Link communication and passes incoming transaction
 * responses to the matching interpreter. Outgoing requests are built by string concatenation: the
 * fixed header with its namespace declarations, one request element, then the closing tag.
 * ConvertTransactionRequest picks the element by the runtime type of the transaction info and
 * stores the text in FieldbusFrameRequest. ConvertIFdtCommunicationEvent_OnTransactionResponse
 * dispatches on the same set of types. GetCommRefInTransaction reads the communication reference
 * back out of a request document. The system tag given to the constructor is used only for the
 * connect request.
 */
using CWGenericBase;
using FSSOFT.DTM.Communication;
using System;
using System.Xml;
using System.Runtime.InteropServices;

namespace CWIoLinkCommunication
{
    [ComVisible(false)]
    public partial class IOLinkXMLConverter : BaseXMLConverter
    {
        /// <summary>
        /// Every request document starts with this header. It declares the default namespace and
        /// the fdt prefix, so the fdt:CommunicationData elements in the write requests are only
        /// well formed when they are placed inside it.
        /// </summary>
        private const string CXML_START = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                                          "<FDT xmlns=\"x-schema:FDTIOLinkCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";
        private const string CXML_END = "</FDT>";

        private string m_SystemTag = "";

        /// <summary>
        /// The tag is stored without any check, so a null or empty tag gives an empty systemTag
        /// attribute in ConnectRequest.
        /// </summary>
        public IOLinkXMLConverter(string systemtag)
        {
            m_SystemTag = systemtag;
        }

        public override string ProtocolId()
        {
            return IOLinkConsts.CPROTID_IOLINK;
        }

        public override string ConnectRequest()
        {
            string strConnDoc = "";

            strConnDoc = CXML_START;
            // For a system tag of S1 the body is a single self-closing element, ConnectRequest
            // systemTag="S1", wrapped between the header and the closing FDT tag.
            strConnDoc = strConnDoc + "<ConnectRequest systemTag=\"" + this.m_SystemTag + "\"/>\n";
            strConnDoc = strConnDoc + CXML_END;

            return strConnDoc;
        }

        public override string DisconnectRequest()
        {
            string strConnDoc = "";

            strConnDoc = CXML_START;
            // The reference comes from the communication module of the base class, so this needs a
            // connected module to be in place before it is called.
            strConnDoc = strConnDoc + "<DisconnectRequest communicationReference=\"" + this.CommModule.CommunicationReference + "\"/>\n";
            strConnDoc = strConnDoc + CXML_END;

            return strConnDoc;
        }

        /// <summary>
        /// Returns null for every input; the connect and disconnect responses are not converted
        /// here.
        /// </summary>
        public override string ConvertConnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            return null;
        }

        public override string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            return null;
        }
        /// <summary>
        /// Returns false for every transaction and error code.
        /// </summary>
        public override bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, CWBaseDefinitions.COMMUNICATION_ERROR error)
        {
            return false;
        }

        /// <summary>
        /// Tests the runtime type of TInfo against seven IO-Link transaction info types in a fixed
        /// order, and the first match builds the document. If one of these types derived from
        /// another, the earlier test would take it. For any other type nothing is written to the
        /// transaction and the method returns false.
        /// </summary>
        public override bool ConvertTransactionRequest(BaseTransactionInfo TInfo)
        {
            bool bResult = false;
            string strXMLDoc = "";

            if (TInfo is IOLinkReadTransactionInfo)
            {
                IOLinkReadTransactionInfo tinfo = TInfo as IOLinkReadTransactionInfo;

                strXMLDoc = CXML_START;
                // Index and subindex are written as decimal text. For example, index 16 and
                // subindex 0 give index="16" subIndex="0" on a self-closing ReadRequest.
                strXMLDoc = strXMLDoc + "<ReadRequest" +
                                        " communicationReference=\"" + tinfo.CommRef + "\"" +
                                        " index=\"" + tinfo.ReadIndex.ToString() + "\"" +
                                        " subIndex=\"" + tinfo.ReadSubIndex.ToString() + "\"/>\n";

                strXMLDoc = strXMLDoc + CXML_END;

                tinfo.FieldbusFrameRequest = strXMLDoc;

                bResult = true;
            }
            else if (TInfo is IOLinkWriteTransactionInfo)
            {
                IOLinkWriteTransactionInfo tinfo = TInfo as IOLinkWriteTransactionInfo;

                strXMLDoc = CXML_START;
                strXMLDoc = strXMLDoc + "<WriteRequest" + 
                                        " communicationReference=\"" + tinfo.CommRef + "\"" +
                                        " index=\"" + tinfo.WriteIndex.ToString() + "\"" +
                                        " subIndex=\"" + tinfo.WriteSubIndex.ToString() + "\"" + ">\n";

                // The payload from DataRequest goes into a single fdt:CommunicationData child, as
                // the byteArray attribute, in whatever text form ConvertByteArrayToString
                // produces.
                strXMLDoc = strXMLDoc + "<fdt:CommunicationData byteArray=\"" + CWBaseDefinitions.BaseFunctions.ConvertByteArrayToString(tinfo.DataRequest) + "\"/>";

                strXMLDoc = strXMLDoc + "</WriteRequest>";
                strXMLDoc = strXMLDoc + CXML_END;

                tinfo.FieldbusFrameRequest = strXMLDoc;

                bResult = true;
            }
            else if (TInfo is IOLinkReadProcessDataInfo)
            {
                IOLinkReadProcessDataInfo tinfo = TInfo as IOLinkReadProcessDataInfo;

                strXMLDoc = CXML_START;
                strXMLDoc = strXMLDoc + "<ReadProcessDataRequest" +
                                        " communicationReference=\"" + tinfo.CommRef + "\"" +
                                        " direction=\"" + tinfo.IoLinkDirection.ToString() + "\">\n";
                strXMLDoc = strXMLDoc + "</ReadProcessDataRequest>";
                strXMLDoc = strXMLDoc + CXML_END;

                tinfo.FieldbusFrameRequest = strXMLDoc;

                bResult = true;
            }
            else if (TInfo is IOLinkWriteOutputProcessDataInfo)
            {
                IOLinkWriteOutputProcessDataInfo tinfo = TInfo as IOLinkWriteOutputProcessDataInfo;

                strXMLDoc = CXML_START;
                strXMLDoc = strXMLDoc + "<WriteOutputProcessDataRequest" +
                                        " communicationReference=\"" + tinfo.CommRef + "\"" +
                                        " pdValid=\"" + (tinfo.PDValid ? "1" : "0") + "\">\n";

                strXMLDoc = strXMLDoc + "<fdt:CommunicationData byteArray=\"" + CWBaseDefinitions.BaseFunctions.ConvertByteArrayToString(tinfo.DataRequest) + "\"/>";

                strXMLDoc = strXMLDoc + "</WriteOutputProcessDataRequest>";
                strXMLDoc = strXMLDoc + CXML_END;

                tinfo.FieldbusFrameRequest = strXMLDoc;

                bResult = true;
            }
            else if (TInfo is IOLinkSubscribeRequestInfo)
            {
                IOLinkSubscribeRequestInfo tinfo = TInfo as IOLinkSubscribeRequestInfo;

                strXMLDoc = CXML_START;
                // Subscribe, unsubscribe and appeared-events requests carry only the communication
                // reference and have an empty body.
                strXMLDoc = strXMLDoc + "<SubscribeRequest communicationReference=\"" + tinfo.CommRef + "\">\n";
                strXMLDoc = strXMLDoc + "</SubscribeRequest>";
                strXMLDoc = strXMLDoc + CXML_END;

                tinfo.FieldbusFrameRequest = strXMLDoc;

                bResult = true;
            }
            else if (TInfo is IOLinkUnsubscribeRequestInfo)
            {
                IOLinkUnsubscribeRequestInfo tinfo = TInfo as IOLinkUnsubscribeRequestInfo;

                strXMLDoc = CXML_START;
                strXMLDoc = strXMLDoc + "<UnsubscribeRequest communicationReference=\"" + tinfo.CommRef + "\">\n";
                strXMLDoc = strXMLDoc + "</UnsubscribeRequest>";
                strXMLDoc = strXMLDoc + CXML_END;

                tinfo.FieldbusFrameRequest = strXMLDoc;

                bResult = true;
            }
            else if (TInfo is IOLinkAppearedEventsRequestInfo)
            {
                IOLinkAppearedEventsRequestInfo tinfo = TInfo as IOLinkAppearedEventsRequestInfo;

                strXMLDoc = CXML_START;
                strXMLDoc = strXMLDoc + "<AppearedEventsRequest communicationReference=\"" + tinfo.CommRef + "\">\n";
                strXMLDoc = strXMLDoc + "</AppearedEventsRequest>";
                strXMLDoc = strXMLDoc + CXML_END;

                tinfo.FieldbusFrameRequest = strXMLDoc;

                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Uses the same type tests in the same order as ConvertTransactionRequest and returns the
        /// result of the matching Interpret method unchanged. An unmatched type gives false.
        /// </summary>
        public override bool ConvertIFdtCommunicationEvent_OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            bool bResult = false;

            if (TInfo is IOLinkReadTransactionInfo)
            {
                bResult = InterpretIOLinkReadResponse(TInfo as IOLinkReadTransactionInfo);
            }
            else if (TInfo is IOLinkWriteTransactionInfo)
            {
                bResult = InterpretIOLinkWriteResponse(TInfo as IOLinkWriteTransactionInfo);
            }
            else if (TInfo is IOLinkReadProcessDataInfo)
            {
                bResult = InterpretIOLinkReadProcessDataResponse(TInfo as IOLinkReadProcessDataInfo);
            }
            else if (TInfo is IOLinkWriteOutputProcessDataInfo)
            {
                bResult = InterpretIOLinkWriteOutputProcessDataResponse(TInfo as IOLinkWriteOutputProcessDataInfo);
            }
            else if (TInfo is IOLinkSubscribeRequestInfo)
            {
                bResult = InterpretIOLinkSubscribeResponse(TInfo as IOLinkSubscribeRequestInfo);
            }
            else if (TInfo is IOLinkUnsubscribeRequestInfo)
            {
                bResult = InterpretIOLinkUnsubscribeResponse(TInfo as IOLinkUnsubscribeRequestInfo);
            }
            else if (TInfo is IOLinkAppearedEventsRequestInfo)
            {
                bResult = InterpretIOLinkAppearedEventsRequestInfo(TInfo as IOLinkAppearedEventsRequestInfo);
            }

            return bResult;
        }

        /// <summary>
        /// Looks up the communicationReference attribute on each request element in turn and
        /// returns the first one found. If the document holds no such request, for example a
        /// ConnectRequest, it returns an empty string.
        /// </summary>
        public override string GetCommRefInTransaction(string strXMLTransactionDoc)
        {
            String commRef = "";
            XmlSeeker xmlSeekerObject = null;
            XmlNode node = null;

            xmlSeekerObject = new XmlSeeker(strXMLTransactionDoc);
            // get the comm ref attribute of the request node
            node = xmlSeekerObject.SelectSingleNode("//x:FDT/x:ReadRequest/@communicationReference");
            if (node == null)
            {
                node = xmlSeekerObject.SelectSingleNode("//x:FDT/x:WriteRequest/@communicationReference");
                if (node == null)
                {
                    node = xmlSeekerObject.SelectSingleNode("//x:FDT/x:ReadProcessDataRequest/@communicationReference");
                    if (node == null)
                    {
                        node = xmlSeekerObject.SelectSingleNode("//x:FDT/x:AppearedEventsRequest/@communicationReference");
                        if (node == null)
                        {
                            // The last three element names are joined into a single XPath union;
                            // SelectSingleNode returns the first match in document order.
                            node = xmlSeekerObject.SelectSingleNode("//x:FDT/x:WriteOutputProcessDataRequest/@communicationReference | //x:FDT/x:SubscribeRequest/@communicationReference | //x:FDT/x:UnsubscribeRequest/@communicationReference");
                        }
                    }
                }
            } 

            if (node != null)
            {
                // On an attribute node InnerXml gives the attribute value, so
                // communicationReference="7" returns "7".
                commRef = node.InnerXml;
            }
            return (commRef);
        }

        /// <summary>
        /// Maps the communicationError attribute of an fdt:CommunicationError element to
        /// COMMUNICATION_ERROR. If the element is absent the result stays UNKNOWN; an unrecognised
        /// value such as "other" gives CE_UNEXPECTED. For example, "timeout" maps to CE_TIMEOUT.
        /// </summary>
        private CWBaseDefinitions.COMMUNICATION_ERROR GetCommError(XmlDocument xmldoc, XmlNamespaceManager nsmgr)
        {
            CWBaseDefinitions.COMMUNICATION_ERROR error = CWBaseDefinitions.COMMUNICATION_ERROR.UNKNOWN;
            XmlNode node = null;

            node = xmldoc.SelectSingleNode("//x:FDT/fdt:CommunicationError/@communicationError", nsmgr);
            if (node != null)
            {
                // The match is exact and case-sensitive, so "Timeout" falls through to the default
                // branch.
                switch (node.InnerText)
                {
                    case ("abort"):
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_ABORTED;
                        break;
                    case ("busy"):
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_BUSY;
                        break;
                    case ("invalidCommunicationReference"):
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_INVALID_COMMUNICATIONREFERENCE;
                        break;
                    case ("noConnection"):
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_NO_CONNECTION;
                        break;
                    case ("noParallelServices"):
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_NO_PARALLEL_SERVICES;
                        break;
                    case ("noPendingRequest"):
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_NO_PENDING_REQUEST;
                        break;
                    case ("timeout"):
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_TIMEOUT;
                        break;
                    case ("dtmSpecific"):
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_DTMSPECIFIC;
                        break;
                    default:
                        error = CWBaseDefinitions.COMMUNICATION_ERROR.CE_UNEXPECTED;
                        break;
                }
            }
            return (error);
        }

        /// <summary>
        /// Always returns null, so no transaction info is created from an incoming XML request.
        /// </summary>
        public override BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc)
        {
            // Nothing to be done for FDI services!
            return null;
        }
        /// <summary>
        /// Always returns false for any transaction.
        /// </summary>
        public override bool ConvertTransactionResponse(BaseTransactionInfo TInfo)
        {
            // Nothing to be done for FDI services!
            return false;
        }
    }
}
