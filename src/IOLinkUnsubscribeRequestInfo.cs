using System.Runtime.InteropServices;
using CWGenericBase;

namespace CWIoLinkCommunication
{
    /// <summary>
    /// Unsubscribe from events.
    /// </summary>
    [ComVisible(false)]
    public class IOLinkUnsubscribeRequestInfo : BaseTransactionInfo
    {
        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        /// <param name="commref"></param>
        /// <returns></returns>
        public static IOLinkUnsubscribeRequestInfo MakeTransaction(string commref)
        {
            // Carries only the communication reference. The request built from it has no further
            // parameters.
            return new IOLinkUnsubscribeRequestInfo(commref);
        }
        //
        private IOLinkUnsubscribeRequestInfo(string commref)
        {
            CommRef = commref;
        }
    }
}
