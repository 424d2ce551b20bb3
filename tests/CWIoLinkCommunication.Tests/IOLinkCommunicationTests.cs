/*
 * Drives the IO-Link converter through the CWBaseDTM's CWCommModule against the in-memory
 * IOLinkDevice. Most tests connect to get the device's communication reference, run transactions,
 * and check the data, codes and errors that the converter copied into the transaction infos. Other
 * tests call the converter directly with hand-made documents to check error mapping and reference
 * extraction. The rest exercise helper classes: CToolFunctions, IoLinkEventData, IOLinkBaseClass
 * and clsSimpleDebug. xUnit creates a new instance for each test, so each test gets its own
 * device, converter and DTM.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using CWBaseDefinitions;
using CWGenericBase;
using CWIoLinkCommunication;
using IOLinkMaster;
using Xunit;

namespace CWIoLinkCommunication.Tests
{
    public class IOLinkCommunicationTests
    {
        /// <summary>
        /// The device puts these IDs into bytes 7 to 11 of parameter index 0 as 01 23 04 56 78; the
        /// validator tests compare against those bytes.
        /// </summary>
        private IOLinkDevice m_Device = new IOLinkDevice(0x0123, 0x045678);
        /// <summary>
        /// "Port1" becomes the systemTag of the connect document, as checked in the first test.
        /// </summary>
        private IOLinkXMLConverter m_Converter = new IOLinkXMLConverter("Port1");
        private CWBaseDTM m_Dtm;
        //
        public IOLinkCommunicationTests()
        {
            // PacResource reads this ini file with File.ReadAllLines, so it must be copied next to
            // the test assembly or the constructor throws.
            PacResource resource = new PacResource(Path.Combine(AppContext.BaseDirectory, "IOLinkResource.ini"));
            // The CWBaseDTM constructor creates the CWCommModule and hands it to the converter, so
            // m_Converter and m_Dtm.CommModule work together from here on.
            m_Dtm = new CWBaseDTM("ACME Sensor", resource, m_Converter, m_Device);
        }
        //
        private string Connect()
        {
            // Without a validator, Connect succeeds as soon as the device's answer carries a
            // communicationReference attribute.
            Assert.True(m_Dtm.CommModule.Connect(null));
            return m_Dtm.CommModule.CommunicationReference;
        }
        //
        private IOLinkReadTransactionInfo Read(string commref, ushort index, bool expected)
        {
            IOLinkReadTransactionInfo read = IOLinkReadTransactionInfo.MakeReadTransaction(commref, index, 0);
            // The expected value is what the converter reports after the device answers: false for
            // a refused read or a wrong reference.
            Assert.Equal(expected, m_Dtm.CommModule.TransactionRequest(read));
            return read;
        }
        //
        [Fact]
        public void ConnectsAndDisconnectsWithTheDocumentsReference()
        {
            Assert.Equal(IOLinkConsts.CPROTID_IOLINK, m_Converter.ProtocolId());
            Assert.Contains("<ConnectRequest systemTag=\"Port1\"/>", m_Converter.ConnectRequest());
            string commref = Connect();
            // The disconnect document carries the reference the converter took from the connect
            // answer.
            Assert.Contains("<DisconnectRequest communicationReference=\"" + commref + "\"/>", m_Converter.DisconnectRequest());
            Read(commref, 0, true);
            m_Dtm.CommModule.DisconnectRequest();
            // After DisconnectRequest the device has cleared its reference, so the same read that
            // succeeded before now gets an invalidCommunicationReference answer and fails.
            Read(commref, 0, false);
        }
        //
        [Fact]
        public void ReadsParameterAsTextAndByteAndReportsRefusal()
        {
            m_Device.SetParameter(16, 0, Encoding.UTF8.GetBytes("ACME"));
            string commref = Connect();
            IOLinkReadTransactionInfo read = Read(commref, 16, true);
            Assert.Equal("ACME", read.DataResponseString);
            // The byte view of the answer is expected to be the first byte of the data.
            Assert.Equal((byte)'A', read.DataResponseByte);
            Assert.Equal(0, read.IoLinkErrorCode);
            // Index 99 was never set, so the device answers errorCode 128 with additionalCode 17
            // and no CommunicationData; the codes are still stored and the data stays null.
            IOLinkReadTransactionInfo refused = Read(commref, 99, false);
            Assert.Equal(128, refused.IoLinkErrorCode);
            Assert.Equal(17, refused.IoLinkAdditionalCode);
            Assert.Null(refused.DataResponse);
        }
        //
        [Fact]
        public void WritesTextAndBytesThenReadsThemBack()
        {
            string commref = Connect();
            // The text overload is checked by the read-back below, which must give the same
            // string.
            IOLinkWriteTransactionInfo write = IOLinkWriteTransactionInfo.MakeWriteTransaction(commref, 24, 0, "Tank 3");
            Assert.True(m_Dtm.CommModule.TransactionRequest(write));
            Assert.True(m_Dtm.CommModule.TransactionRequest(IOLinkWriteTransactionInfo.MakeWriteTransaction(commref, 25, 0, new byte[] { 1, 2 })));
            Assert.Equal("Tank 3", Read(commref, 24, true).DataResponseString);
            Assert.Equal(new byte[] { 1, 2 }, Read(commref, 25, true).DataResponse);
        }
        //
        [Fact]
        public void ReadsInputProcessData()
        {
            // For direction input the device returns ProcessDataIn unchanged.
            m_Device.ProcessDataIn = new byte[] { 0x03, 0xB1 };
            IOLinkReadProcessDataInfo input = IOLinkReadProcessDataInfo.MakeReadTransaction(Connect(), enumIOLinkDirection.input);
            Assert.True(m_Dtm.CommModule.TransactionRequest(input));
            Assert.Equal(new byte[] { 0x03, 0xB1 }, input.DataResponse);
        }
        //
        [Fact]
        public void WritesOutputProcessDataAndReadsItBack()
        {
            string commref = Connect();
            // Output data written with pdValid true is stored by the device and returned by the
            // following output read.
            Assert.True(m_Dtm.CommModule.TransactionRequest(IOLinkWriteOutputProcessDataInfo.MakeWriteTransaction(commref, true, new byte[] { 0x01 })));
            IOLinkReadProcessDataInfo output = IOLinkReadProcessDataInfo.MakeReadTransaction(commref, enumIOLinkDirection.output);
            Assert.True(m_Dtm.CommModule.TransactionRequest(output));
            Assert.Equal(new byte[] { 0x01 }, output.DataResponse);
        }
        //
        [Fact]
        public void SubscribesFetchesAppearedEventsAndUnsubscribes()
        {
            string commref = Connect();
            // The device keeps events only while subscribed, so this must come before RaiseEvent.
            Assert.True(m_Dtm.CommModule.TransactionRequest(IOLinkSubscribeRequestInfo.MakeTransaction(commref)));
            m_Device.RaiseEvent("application", "warning", "appears", "8CA0");
            m_Device.RaiseEvent("physicalLayer", "error", "disappears", "5100");
            IOLinkAppearedEventsRequestInfo events = IOLinkAppearedEventsRequestInfo.MakeTransaction(commref);
            // Fetching empties the device's event list, so a second fetch would return no events.
            Assert.True(m_Dtm.CommModule.TransactionRequest(events));
            Assert.True(events.ValidInput);
            // No output process data was written in this test, so the device reports validOutput
            // 0.
            Assert.False(events.ValidOutput);
            // Both events come back in the order they were raised.
            Assert.Equal(2, events.EventList.Count);
            IoLinkEventData second = (IoLinkEventData)events.EventList[1];
            Assert.Equal(enumIoLinkInstance.physicalLayer, second.Instance);
            Assert.Equal(enumIoLinkType.error, second.Type);
            Assert.Equal(enumIoLinkMode.disappears, second.Mode);
            Assert.Equal("5100", second.EventErrorCode);
            Assert.True(m_Dtm.CommModule.TransactionRequest(IOLinkUnsubscribeRequestInfo.MakeTransaction(commref)));
        }
        //
        [Fact]
        public void AnswerWithInvalidReferenceFails()
        {
            Connect();
            // The reference "other" does not match the device's, so the answer holds only a
            // CommunicationError element and no ReadResponse.
            IOLinkReadTransactionInfo read = Read("other", 0, false);
            Assert.Equal(COMMUNICATION_ERROR.CE_INVALID_COMMUNICATIONREFERENCE, read.CommunicationError);
            Assert.Null(read.DataResponse);
        }
        //
        [Theory]
        [InlineData("abort", COMMUNICATION_ERROR.CE_ABORTED)]
        [InlineData("busy", COMMUNICATION_ERROR.CE_BUSY)]
        [InlineData("noConnection", COMMUNICATION_ERROR.CE_NO_CONNECTION)]
        [InlineData("noParallelServices", COMMUNICATION_ERROR.CE_NO_PARALLEL_SERVICES)]
        [InlineData("noPendingRequest", COMMUNICATION_ERROR.CE_NO_PENDING_REQUEST)]
        [InlineData("timeout", COMMUNICATION_ERROR.CE_TIMEOUT)]
        [InlineData("dtmSpecific", COMMUNICATION_ERROR.CE_DTMSPECIFIC)]
        [InlineData("other", COMMUNICATION_ERROR.CE_UNEXPECTED)]
        public void MapsCommunicationErrors(string communicationError, COMMUNICATION_ERROR expected)
        {
            // This transaction is never sent; its answer document is set by hand to carry only a
            // communication error.
            IOLinkWriteOutputProcessDataInfo info = IOLinkWriteOutputProcessDataInfo.MakeWriteTransaction("REF", true, new byte[0]);
            info.FieldbusFrameResponse = "<FDT xmlns=\"x-schema:FDTIOLinkCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                                         "<fdt:CommunicationError communicationError=\"" + communicationError + "\"/></FDT>";
            // With no WriteOutputProcessDataResponse element the result is false for every error
            // name.
            Assert.False(m_Converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(info));
            // Names not in the list, such as "other", are expected to map to CE_UNEXPECTED.
            Assert.Equal(expected, info.CommunicationError);
        }
        //
        [Fact]
        public void FindsTheReferenceOfARequest()
        {
            BaseTransactionInfo[] requests =
            {
                IOLinkReadTransactionInfo.MakeReadTransaction("REF", 16, 0),
                IOLinkWriteTransactionInfo.MakeWriteTransaction("REF", 16, 0, "x"),
                IOLinkReadProcessDataInfo.MakeReadTransaction("REF", enumIOLinkDirection.input),
                IOLinkAppearedEventsRequestInfo.MakeTransaction("REF"),
                IOLinkWriteOutputProcessDataInfo.MakeWriteTransaction("REF", true, new byte[] { 1 }),
                IOLinkSubscribeRequestInfo.MakeTransaction("REF"),
                IOLinkUnsubscribeRequestInfo.MakeTransaction("REF")
            };
            foreach (BaseTransactionInfo request in requests)
            {
                // Each kind of request written by the converter must carry the reference it was
                // made with.
                Assert.True(m_Converter.ConvertTransactionRequest(request));
                Assert.Equal("REF", m_Converter.GetCommRefInTransaction(request.FieldbusFrameRequest));
            }
            // Text that does not parse gives "" instead of an exception.
            Assert.Equal("", m_Converter.GetCommRefInTransaction("not a document"));
        }
        //
        [Fact]
        public void FormatsUltraFloatsWithTheirHundredths()
        {
            // Parsing "1.05" and formatting it back is expected to give the same text.
            Assert.Equal("1.05", CToolFunctions.FloatToUltraString(CToolFunctions.ToUltraFloat("1.05")));
            // The failure-amp format is expected to keep one decimal place, so 1.05 gives "1.0".
            Assert.Equal("1.0", CToolFunctions.FloatToUltraFailureAmpString(1.05f));
            Assert.Equal("2.3", CToolFunctions.FloatToUltraFailureAmpString(2.3f));
        }
        //
        private class ReadsCallback : ITransactionCallback
        {
            /// <summary>
            /// Collects the extra reads the validator hands on after a successful validation.
            /// </summary>
            public List<IOLinkReadTransactionInfo> Reads = new List<IOLinkReadTransactionInfo>();
            public void OnTransactionResponse(BaseTransactionInfo TInfo)
            {
                Reads.Add((IOLinkReadTransactionInfo)TInfo);
            }
        }
        //
        [Fact]
        public void ValidatorAcceptsMatchingDeviceAndHandsOnAdditionalReads()
        {
            m_Device.SetParameter(16, 0, Encoding.UTF8.GetBytes("ACME"));
            ReadsCallback callback = new ReadsCallback();
            // These five bytes match the device's ID bytes; index 16 is the one extra read passed
            // to the callback.
            using (IOLinkConnectValidator validator = new IOLinkConnectValidator(m_Dtm, 0x01, 0x23, 0x04, 0x56, 0x78, new ushort[] { 16 }, callback))
            {
                Assert.True(m_Dtm.CommModule.Connect(validator));
            }
            // Exactly one extra read arrives, and it carries the value set for index 16.
            Assert.Equal("ACME", Assert.Single(callback.Reads).DataResponseString);
            // After a passing validation the connection stays open.
            Assert.NotEqual("", m_Dtm.CommModule.CommunicationReference);
            Assert.Empty(m_Dtm.Events.ErrorMessages);
        }
        //
        [Fact]
        public void ValidatorRefusesOtherDeviceAndDisconnects()
        {
            // The last ID byte is 0x79 while the device holds 0x78, so validation fails.
            using (IOLinkConnectValidator validator = new IOLinkConnectValidator(m_Dtm, 0x01, 0x23, 0x04, 0x56, 0x79, null, null))
            {
                Assert.False(m_Dtm.CommModule.Connect(validator));
            }
            // The message names the DTM's device name and the device's actual byte, 0x78 = 120.
            Assert.Equal("The connected device is not compatible with ACME Sensor: Device ID3(120) invalid.", Assert.Single(m_Dtm.Events.ErrorMessages));
            // An empty reference shows that the failed validation led to a disconnect.
            Assert.Equal("", m_Dtm.CommModule.CommunicationReference);
        }
        //
        [Fact]
        public void StoresAndRestoresAnEvent()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Event instance=\"application\" type=\"warning\" mode=\"appears\" eventErrorCode=\"8CA0\"/>");
            IoLinkEventData stored = new IoLinkEventData(doc.DocumentElement);
            // Serialize followed by the string constructor is expected to keep the time stamp.
            IoLinkEventData restored = new IoLinkEventData(stored.Serialize());
            Assert.Equal(stored.TimeStamp, restored.TimeStamp);
            Assert.Equal(enumIoLinkMode.appears, restored.Mode);
            // The expected key ends with the event error code after two underscore-separated
            // numbers.
            Assert.Equal("5_2_8CA0", restored.Hashkey);
            // An unknown instance name and a missing type are expected to give notset.
            doc.LoadXml("<Event instance=\"bogus\" eventErrorCode=\"1800\"/>");
            IoLinkEventData unknown = new IoLinkEventData(doc.DocumentElement);
            Assert.Equal(enumIoLinkInstance.notset, unknown.Instance);
            Assert.Equal(enumIoLinkType.notset, unknown.Type);
        }
        //
        private class DisposeCounter : IOLinkBaseClass
        {
            public int Calls;
            public DisposeCounter() : base(new CWTracer()) { }
            protected override bool Dispose(bool disposing)
            {
                Calls++;
                return disposing;
            }
        }
        //
        [Fact]
        public void DisposesOnce()
        {
            DisposeCounter counter = new DisposeCounter();
            counter.Dispose();
            // The second Dispose must not call Dispose(bool) again, so the count stays 1.
            counter.Dispose();
            Assert.Equal(1, counter.Calls);
        }
        //
        [Fact]
        public void WritesTheDebugLog()
        {
            // The log file is expected in C:\TEMP, named after the process's friendly name with a
            // .LOG extension; the directory is created first so the write can succeed.
            Directory.CreateDirectory("C:\\TEMP");
            clsSimpleDebug.Log("probe");
            string file = Path.Combine("C:\\TEMP", Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".LOG");
            // The entry is expected to name the calling class and method before the message.
            Assert.Contains("IOLinkCommunicationTests->WritesTheDebugLog: probe", File.ReadAllText(file));
        }
    }
}
