using System.Runtime.InteropServices;
using CWGenericBase;

namespace CWIoLinkCommunication
{
    /// <summary>
    ///Subscribe to events.
    /// </summary>
    [ComVisible(false)]
    public class IOLinkSubscribeRequestInfo : BaseTransactionInfo
    {
        /// <summary>
        /// Subscribes to events.
        /// </summary>
        /// <param name="commref"></param>
        /// <returns></returns>
        public static IOLinkSubscribeRequestInfo MakeTransaction(string commref)
        {
            IOLinkSubscribeRequestInfo theinstance;
            theinstance = new IOLinkSubscribeRequestInfo(commref);
            return theinstance;
        }
        //
        private IOLinkSubscribeRequestInfo(string commref)
        {
            CommRef = commref;
        }
    }
}
