// The host's part: a DTM on an IO-Link master port (the stand-ins in stubs/) running each job once.
using System;
using System.IO;
using CWBaseDefinitions;
using CWGenericBase;
using CWIoLinkCommunication;
using IOLinkMaster;

IOLinkDevice device = new IOLinkDevice(0x0123, 0x045678);
device.SetParameter(16, 0, BaseFunctions.ConvertStringToByteArray("41434D45"));
device.SetParameter(24, 0, new byte[] { 7 });
// The resource file is looked up next to the executable through AppContext.BaseDirectory, so the
// current working directory does not matter.
PacResource resource = new PacResource(Path.Combine(AppContext.BaseDirectory, "IOLinkResource.ini"));
CWBaseDTM dtm = new CWBaseDTM("ACME Sensor", resource, new IOLinkXMLConverter("Port1"), device);
CWCommModule comm = dtm.CommModule;

// The using block disposes the validator as soon as the connect finishes. Index 16 is passed as
// the extra read, whose responses PrintCallback prints.
using (IOLinkConnectValidator validator = new IOLinkConnectValidator(dtm, 0x01, 0x23, 0x04, 0x56, 0x78, new ushort[] { 16 }, new PrintCallback()))
{
    Console.WriteLine("Connect: " + comm.Connect(validator) + ", reference " + comm.CommunicationReference);
}
// This reference is read once after the connect and reused by every later request, including the
// one sent after the disconnect.
string commref = comm.CommunicationReference;

IOLinkReadTransactionInfo read = IOLinkReadTransactionInfo.MakeReadTransaction(commref, 24, 0);
// Index 24 was set to the single byte 7 above, so DataResponseByte shows that byte.
Console.WriteLine("Read 24: " + comm.TransactionRequest(read) + ", byte " + read.DataResponseByte);
// Unlike 16 and 24, index 99 was never given a value through SetParameter. The next line prints
// the error and additional codes of this read.
IOLinkReadTransactionInfo missing = IOLinkReadTransactionInfo.MakeReadTransaction(commref, 99, 0);
Console.WriteLine("Read 99: " + comm.TransactionRequest(missing) + ", error " + missing.IoLinkErrorCode + "/" + missing.IoLinkAdditionalCode);
IOLinkWriteTransactionInfo write = IOLinkWriteTransactionInfo.MakeWriteTransaction(commref, 24, 0, "Tank 3");
Console.WriteLine("Write 24 \"Tank 3\": " + comm.TransactionRequest(write) + ", error " + write.IoLinkErrorCode);
// Reading index 24 again after writing "Tank 3" shows whether the write replaced the earlier byte
// 7.
IOLinkReadTransactionInfo readBack = IOLinkReadTransactionInfo.MakeReadTransaction(commref, 24, 0);
Console.WriteLine("Read 24 back: " + comm.TransactionRequest(readBack) + ", \"" + readBack.DataResponseString + "\"");

// The input bytes are placed on the device before the request, so the read that follows sees them.
device.ProcessDataIn = new byte[] { 0x03, 0xB1 };
IOLinkReadProcessDataInfo input = IOLinkReadProcessDataInfo.MakeReadTransaction(commref, enumIOLinkDirection.input);
Console.WriteLine("Read input process data: " + comm.TransactionRequest(input) + ", " + BaseFunctions.ConvertByteArrayToString(input.DataResponse));
IOLinkWriteOutputProcessDataInfo output = IOLinkWriteOutputProcessDataInfo.MakeWriteTransaction(commref, true, new byte[] { 0x01 });
Console.WriteLine("Write output process data 01: " + comm.TransactionRequest(output));
IOLinkReadProcessDataInfo outputBack = IOLinkReadProcessDataInfo.MakeReadTransaction(commref, enumIOLinkDirection.output);
Console.WriteLine("Read output process data: " + comm.TransactionRequest(outputBack) + ", " + BaseFunctions.ConvertByteArrayToString(outputBack.DataResponse));

// The subscription is made before the event is raised, and the event list is requested only after
// both steps.
Console.WriteLine("Subscribe: " + comm.TransactionRequest(IOLinkSubscribeRequestInfo.MakeTransaction(commref)));
device.RaiseEvent("application", "warning", "appears", "8CA0");
IOLinkAppearedEventsRequestInfo events = IOLinkAppearedEventsRequestInfo.MakeTransaction(commref);
Console.WriteLine("Appeared events: " + comm.TransactionRequest(events) + ", validInput " + events.ValidInput + ", validOutput " + events.ValidOutput);
foreach (IoLinkEventData data in events.EventList)
{
    Console.WriteLine("  " + data.Instance + " " + data.Type + " " + data.Mode + " " + data.EventErrorCode + ", stored as " + data.Serialize());
}
Console.WriteLine("Unsubscribe: " + comm.TransactionRequest(IOLinkUnsubscribeRequestInfo.MakeTransaction(commref)));

// The late read below still uses the old reference and prints its CommunicationError.
comm.DisconnectRequest();
IOLinkReadTransactionInfo late = IOLinkReadTransactionInfo.MakeReadTransaction(commref, 24, 0);
Console.WriteLine("Disconnected; read 24: " + comm.TransactionRequest(late) + ", " + late.CommunicationError);

// Only the last ID byte differs from the device's 0x045678. The index list and callback are null
// here.
using (IOLinkConnectValidator wrongId = new IOLinkConnectValidator(dtm, 0x01, 0x23, 0x04, 0x56, 0x79, null, null))
{
    Console.WriteLine("Connect expecting device ID 0x045679: " + comm.Connect(wrongId) + ", message: " + dtm.Events.ErrorMessages[0]);
}

// Prints the additional reads of the connect validator.
class PrintCallback : ITransactionCallback
{
    public void OnTransactionResponse(BaseTransactionInfo TInfo)
    {
        // The cast throws InvalidCastException for any other transaction type, so this callback
        // only fits validators that issue read transactions.
        IOLinkReadTransactionInfo read = (IOLinkReadTransactionInfo)TInfo;
        Console.WriteLine("Additional read " + read.ReadIndex + ": \"" + read.DataResponseString + "\"");
    }
}
