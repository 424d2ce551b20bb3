/*
 * Turns the FDT IO-Link answer document of each kind of transaction into fields of its transaction
 * info and a success flag. Each Interpret method first calls GetResponse. GetResponse parses
 * FieldbusFrameResponse, stores the communication error from GetCommError on the transaction, and
 * selects the named answer element under the FDT root. Where that element exists, the errorCode
 * and additionalCode attributes, and for reads the CommunicationData bytes, are copied into the
 * info. IsSuccess then gives true only for an existing element whose errorCode is 0, so a document
 * that does not parse or lacks the element always gives false.
 */
using CWGenericBase;
using CWBaseDefinitions;
using System.Collections;
using System.Xml;

namespace CWIoLinkCommunication
{
    public partial class IOLinkXMLConverter
    {
        /// <summary>
        /// Namespace of the FDT data types: the fdt prefix in XPath and the CommunicationData
        /// lookup use it, while the answer elements are in the root element's own namespace.
        /// </summary>
        private const string CFDT_NAMESPACE = "x-schema:FDTDataTypesSchema.xml";

        private bool InterpretIOLinkReadResponse(IOLinkReadTransactionInfo TInfo)
        {
            XmlElement response = GetResponse(TInfo, "ReadResponse");

            if (response != null)
            {
                // Data is null when the answer has no CommunicationData element, as with a refused
                // read; codes whose attributes are missing come out as 0.
                TInfo.SetDataresponse(GetData(response), GetCode(response, "errorCode"), GetCode(response, "additionalCode"));
            }
            // With a null element (none found, or a document that did not parse) the data and
            // codes of the transaction are left untouched and the result is false.
            return IsSuccess(response);
        }

        private bool InterpretIOLinkWriteResponse(IOLinkWriteTransactionInfo TInfo)
        {
            XmlElement response = GetResponse(TInfo, "WriteResponse");

            if (response != null)
            {
                TInfo.SetDataresponse(GetCode(response, "errorCode"), GetCode(response, "additionalCode"));
            }
            return IsSuccess(response);
        }

        private bool InterpretIOLinkReadProcessDataResponse(IOLinkReadProcessDataInfo TInfo)
        {
            XmlElement response = GetResponse(TInfo, "ReadProcessDataResponse");

            if (response != null)
            {
                TInfo.SetDataresponse(GetData(response), GetCode(response, "errorCode"), GetCode(response, "additionalCode"));
            }
            return IsSuccess(response);
        }

        private bool InterpretIOLinkWriteOutputProcessDataResponse(IOLinkWriteOutputProcessDataInfo TInfo)
        {
            XmlElement response = GetResponse(TInfo, "WriteOutputProcessDataResponse");

            if (response != null)
            {
                TInfo.SetDataresponse(GetCode(response, "errorCode"), GetCode(response, "additionalCode"));
            }
            return IsSuccess(response);
        }

        private bool InterpretIOLinkSubscribeResponse(IOLinkSubscribeRequestInfo TInfo)
        {
            // Subscribe and unsubscribe answers carry only codes, so nothing is stored on the
            // transaction; only success is reported.
            return IsSuccess(GetResponse(TInfo, "SubscribeResponse"));
        }

        private bool InterpretIOLinkUnsubscribeResponse(IOLinkUnsubscribeRequestInfo TInfo)
        {
            return IsSuccess(GetResponse(TInfo, "UnsubscribeResponse"));
        }

        private bool InterpretIOLinkAppearedEventsRequestInfo(IOLinkAppearedEventsRequestInfo TInfo)
        {
            XmlElement response = GetResponse(TInfo, "AppearedEventsResponse");

            if (response != null)
            {
                // Each flag is true only when its attribute is exactly 1; a missing attribute
                // defaults to 0 and gives false.
                TInfo.ValidInput = (GetCode(response, "validInput") == 1);
                TInfo.ValidOutput = (GetCode(response, "validOutput") == 1);
                // A new list on every answer, so events from an earlier poll are replaced, not
                // added to.
                TInfo.EventList = new ArrayList();
                // Finds Event elements in the answer's namespace at any depth below the answer, in
                // document order.
                foreach (XmlElement eventnode in response.GetElementsByTagName("Event", response.NamespaceURI))
                {
                    TInfo.EventList.Add(new IoLinkEventData(eventnode));
                }
            }
            return IsSuccess(response);
        }

        // Loads the answer document, takes its communication error and finds the answer element (null where there is none).
        private XmlElement GetResponse(BaseTransactionInfo TInfo, string responsename)
        {
            XmlElement response = null;
            XmlDocument xmldoc = new XmlDocument();

            try
            {
                // LoadXml throws XmlException on text that is not well-formed XML; that is caught
                // below and gives a null response.
                xmldoc.LoadXml(TInfo.FieldbusFrameResponse);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmldoc.NameTable);
                // Binding x to whatever namespace the root element has lets the XPath match the
                // answer elements without naming the protocol schema here.
                nsmgr.AddNamespace("x", xmldoc.DocumentElement.NamespaceURI);
                nsmgr.AddNamespace("fdt", CFDT_NAMESPACE);

                // The communication error is stored before the answer element is looked for, so it
                // is set even for a document holding only a CommunicationError element.
                TInfo.CommunicationError = GetCommError(xmldoc, nsmgr);
                // The cast gives null when no element matches; the path needs the answer to be a
                // direct child of an FDT element in the root's namespace.
                response = xmldoc.SelectSingleNode("//x:FDT/x:" + responsename, nsmgr) as XmlElement;
            }
            catch (XmlException)
            {
                response = null;
            }
            return response;
        }

        private static bool IsSuccess(XmlElement response)
        {
            // For example, errorCode="128" gives false, while a missing errorCode attribute counts
            // as 0 and gives true.
            return (response != null && GetCode(response, "errorCode") == 0);
        }

        private static int GetCode(XmlElement response, string attribute)
        {
            // A missing attribute falls back to the text "0", so absent codes read as 0.
            return CToolFunctions.ToInt(CToolFunctions.GetAttribute(response, attribute, "0"));
        }

        private static byte[] GetData(XmlElement response)
        {
            byte[] data = null;
            // The two-argument indexer finds only a direct child with this local name in the FDT
            // data types namespace.
            XmlElement datanode = response["CommunicationData", CFDT_NAMESPACE];

            if (datanode != null)
            {
                data = BaseFunctions.ConvertStringToByteArray(CToolFunctions.GetAttribute(datanode, "byteArray", ""));
            }
            return data;
        }
    }
}
