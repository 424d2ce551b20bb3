/*
 * Checks, after connecting, that the device's five identity bytes match the expected vendor and
 * device ids. GetValidationTransactions queues a read of index CINDEX_STANDARD, plus any extra
 * reads. OnTransactionResponse stores the identity bytes from that read and forwards responses for
 * other indexes to the extra-reads callback. When the block reaches TBSTATE_FINISHED,
 * OnTransactionBlockStateChange compares expected and read bytes; on a mismatch it disconnects and
 * reports an error, and in every finished case it calls OnValidateFinished. The read fields start
 * at zero, so if no standard response arrives the comparison runs against zeros.
 */
using System.Runtime.InteropServices;

using CWGenericBase;

namespace CWIoLinkCommunication
{
    /// <summary>
    /// Validates the connected device against the expected vendor and device ids.
    /// </summary>
    [ComVisible(false)]
    public class IOLinkConnectValidator : FSSOFT.DTM.Communication.ConnectValidator
    {
        private enum CONNECTSTATE
        {
            IDLE,
            START,
            ACTIVE,
            FINISHED
        }
        byte m_VendorId1;
        byte m_VendorId2;
        byte m_DeviceId1;
        byte m_DeviceId2;
        byte m_DeviceId3;

        //

        byte m_ReadVendorId1;
        byte m_ReadVendorId2;
        byte m_ReadDeviceId1;
        byte m_ReadDeviceId2;
        byte m_ReadDeviceId3;

        CWBaseDTM m_Dtm;
        ushort[] m_AdditionalReads;
        //
        ITransactionCallback m_AdditionalReadsCallback;
        //
        public IOLinkConnectValidator(CWBaseDTM dtm, byte vendorid1, byte vendorid2, byte deviceid1, byte deviceid2, byte deviceid3,
                                        ushort[] additionalreads, ITransactionCallback additionalreadscallback)
            : base(dtm)
        {
            // The five expected id bytes are fixed at construction and are compared one by one
            // against the bytes read from the device.
            m_Dtm = dtm;
            m_AdditionalReads = additionalreads;
            m_AdditionalReadsCallback = additionalreadscallback;
            //
            m_VendorId1 = vendorid1;
            m_VendorId2 = vendorid2;
            m_DeviceId1 = deviceid1;
            m_DeviceId2 = deviceid2;
            m_DeviceId3 = deviceid3;
        }
        //
        ///	<summary>
        ///	Close connection to the device.
        ///	</summary>
        ///	<param name="disposing">clean up</param>
        protected override bool Dispose(bool disposing)
        {
            // make cleanup area safe in dispose loop
            bool retResult = false;

            // Both branches set the result to true, so the references are always released; the
            // other methods check IsDisposed before touching m_Dtm.
            if (disposing)
            {
                try
                {
                    //
                    retResult = true;
                }
                catch { }
            }
            else
            {
                retResult = true;
            }

            if (retResult)
            {
                m_Dtm = null;
                m_AdditionalReads = null;
                m_AdditionalReadsCallback = null;
            }

            return retResult;
        }
        //
        public override TransactionQueue GetValidationTransactions()
        {
            TransactionQueue queue = null;

            // A disposed validator returns a null queue.
            if (!IsDisposed)
            {
                string commref = m_Dtm.CommModule.CommunicationReference;
                queue = new TransactionQueue();
                // The standard read comes first in the queue; its response must hold at least 16
                // bytes, with the ids at positions 7 to 11.
                queue.Enqueue(IOLinkReadTransactionInfo.MakeReadTransaction(commref, IOLinkConsts.CINDEX_STANDARD, 0));

                // Extra reads are queued only when a callback exists, because their responses are
                // only ever passed on to that callback.
                if (m_AdditionalReadsCallback != null && m_AdditionalReads != null && m_AdditionalReads.Length > 0)
                {
                    for (int i = 0; i < m_AdditionalReads.Length; i++)
                    {
                        queue.Enqueue(IOLinkReadTransactionInfo.MakeReadTransaction(commref, m_AdditionalReads[i], 0));
                    }
                }
            }
            return queue;
        }
        //
        ///	<summary>
        ///	Take action on transaction block state
        ///	</summary>
        ///	<param name="blockState">information on the transaction block</param>
        public override void OnTransactionBlockStateChange(TransactionBlock TBlock, CWBaseDefinitions.TBLOCK_STATE blockState)
        {
            // Only the finished state triggers validation. The ids are compared in a fixed order
            // and only the first mismatch is reported: if VendorId2 is expected as 1 but read as
            // 2, errortxt becomes "Vendor ID2(2) invalid".
            if (!IsDisposed && blockState == CWBaseDefinitions.TBLOCK_STATE.TBSTATE_FINISHED)
            {
                string errortxt = "";
                //
                if (m_VendorId1 != m_ReadVendorId1) errortxt = "Vendor ID1(" + m_ReadVendorId1.ToString() + ") invalid";
                //
                else if (m_VendorId2 != m_ReadVendorId2) errortxt = "Vendor ID2(" + m_ReadVendorId2.ToString() + ") invalid";
                else if (m_DeviceId1 != m_ReadDeviceId1) errortxt = "Device ID1(" + m_ReadDeviceId1.ToString() + ") invalid";
                else if (m_DeviceId2 != m_ReadDeviceId2) errortxt = "Device ID2(" + m_ReadDeviceId2.ToString() + ") invalid";
                else if (m_DeviceId3 != m_ReadDeviceId3) errortxt = "Device ID3(" + m_ReadDeviceId3.ToString() + ") invalid";
                //
                if (errortxt != "")
                {
                    // The fill data "DeviceName|errortxt" fills %s1 and %s2 of the label. Because
                    // the default is "", a missing label gives an empty message.
                    string strError = CToolFunctions.GetLabel(m_Dtm.Resource
                        , "GLOBAL"
                        , IOLinkConsts.CMSG_DEVICENOTCOMPATIBLE
                        , ""
                        , m_Dtm.DtmDeviceName + "|" + errortxt
                        , false);
                    // The connection is dropped before the error is raised.
                    m_Dtm.CommModule.DisconnectRequest();
                    //
                    m_Dtm.Events.OnErrorMessage(strError);
                }
                //
                OnValidateFinished(errortxt == "");
            }
        }
        //
        /// <summary>
        /// Take action on transaction response
        /// </summary>
        /// <param name="TInfo"></param>
        public override void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            //
            if (!IsDisposed && TInfo as IOLinkReadTransactionInfo != null)
            {
                IOLinkReadTransactionInfo theinfo = TInfo as IOLinkReadTransactionInfo;
                //
                if (theinfo.DataResponse != null)
                {
                    //
                    ushort id = theinfo.ReadIndex;
                    // Responses without data are ignored entirely, including for the extra reads.
                    if (id == IOLinkConsts.CINDEX_STANDARD)
                    {
                        // A shorter response leaves the stored ids unchanged, so validation then
                        // fails unless the expected ids happen to be zero.
                        if (theinfo.DataResponse.Length >= 16)
                        {
                            m_ReadVendorId1 = theinfo.DataResponse[IOLinkConsts.CSUBINDEX_VENDOR_ID1];
                            m_ReadVendorId2 = theinfo.DataResponse[IOLinkConsts.CSUBINDEX_VENDOR_ID2];
                            m_ReadDeviceId1 = theinfo.DataResponse[IOLinkConsts.CSUBINDEX_DEVICE_ID1];
                            m_ReadDeviceId2 = theinfo.DataResponse[IOLinkConsts.CSUBINDEX_DEVICE_ID2];
                            m_ReadDeviceId3 = theinfo.DataResponse[IOLinkConsts.CSUBINDEX_DEVICE_ID3];
                        }
                    }
                    else
                    {
                        // Responses for any index other than the standard one belong to the
                        // caller's extra reads.
                        if (m_AdditionalReadsCallback != null)
                            m_AdditionalReadsCallback.OnTransactionResponse(TInfo);
                    }
                }
            }
        }
        //
    }
}
