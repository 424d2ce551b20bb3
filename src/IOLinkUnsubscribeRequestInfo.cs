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
            IOLinkUnsubscribeRequestInfo theinstance;
            theinstance = new IOLinkUnsubscribeRequestInfo(commref);
            return theinstance;
        }
        //
        private IOLinkUnsubscribeRequestInfo(string commref)
        {
            CommRef = commref;
        }
    }
}
