using System.Collections;
using System.Runtime.InteropServices;
using CWGenericBase;

namespace CWIoLinkCommunication
{
    /// <summary>
    /// Read events.
    /// </summary>
    [ComVisible(false)]
    public class IOLinkAppearedEventsRequestInfo : BaseTransactionInfo
    {
        /// <summary>
        /// Valid input
        /// </summary>
        public bool ValidInput;

        /// <summary>
        /// Valid output
        /// </summary>
        public bool ValidOutput;

        /// <summary>
        /// Eventlist
        /// </summary>
        public ArrayList EventList;

        /// <summary>
        /// Check if events have appeared
        /// </summary>
        /// <param name="commref"></param>
        /// <returns></returns>
        public static IOLinkAppearedEventsRequestInfo MakeTransaction(string commref)
        {
            // Only CommRef is set here. ValidInput, ValidOutput and EventList keep their defaults
            // (false, false, null) until the response is interpreted.
            return new IOLinkAppearedEventsRequestInfo(commref);
        }
        //
        private IOLinkAppearedEventsRequestInfo(string commref)
        {
            CommRef = commref;
        }
    }
}
