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
            // Carries only the communication reference. The request built from it has no further
            // parameters.
            return new IOLinkSubscribeRequestInfo(commref);
        }
        //
        private IOLinkSubscribeRequestInfo(string commref)
        {
            CommRef = commref;
        }
    }
}
