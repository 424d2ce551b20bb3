/*
 * Holds one IO-Link event (instance, type, mode, error code and time), built either from the
 * attributes of an XML element or from the semicolon-separated string produced by Serialize. Parse
 * failures never throw: each field falls back on its own. Hashkey identifies an event by instance,
 * type and error code, ignoring mode and timestamp.
 */
using System;
using System.Xml;
using System.Text;
namespace CWIoLinkCommunication
{
    /// <summary>
    /// Ioevents occurred.
    /// </summary>
    public class IoLinkEventData
    {
        /// <summary>
        /// Instance
        /// </summary>
        public enumIoLinkInstance Instance;
        /// <summary>
        /// Type
        /// </summary>
        public enumIoLinkType Type;
        /// <summary>
        /// Mode
        /// </summary>
        public enumIoLinkMode Mode; //Entering or Leaving
        /// <summary>
        /// Event error code
        /// </summary>
        public string EventErrorCode = "";
        /// <summary>
        /// TimeStamp
        /// </summary>
        public DateTime TimeStamp;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nod"></param>
        public IoLinkEventData(XmlElement nod)
        {
            // The XML form carries no time, so the event is stamped with its creation time. A
            // missing attribute gives "", which makes Enum.Parse throw and selects notset.
            // Enum.Parse also accepts numeric text, even for values the enum does not define.
            TimeStamp = DateTime.Now;
            try { Instance = (enumIoLinkInstance)Enum.Parse(typeof(enumIoLinkInstance), CToolFunctions.GetAttribute(nod, "instance", "")); }
            catch { Instance = enumIoLinkInstance.notset; }

            try { Type = (enumIoLinkType)Enum.Parse(typeof(enumIoLinkType), CToolFunctions.GetAttribute(nod, "type", "")); }
            catch { Type = enumIoLinkType.notset; }

            try { Mode = (enumIoLinkMode)Enum.Parse(typeof(enumIoLinkMode), CToolFunctions.GetAttribute(nod, "mode", "")); }
            catch { Mode = enumIoLinkMode.notset; }

            EventErrorCode = CToolFunctions.GetAttribute(nod, "eventErrorCode", "");
        }
        /// <summary>
        ///  Deserialize
        /// </summary>
        /// <param name="serializeddata"></param>
        public IoLinkEventData(string serializeddata)
        {
            TimeStamp = DateTime.Now;
            int count = 0;
            // Fields are read by position: ticks, instance, type, mode, error code. A field that
            // fails keeps its previous value, which for the time is the current time and for the
            // enums is their zero value. Pieces after the fifth are ignored, so an error code
            // containing ';' is cut at the first ';'.
            foreach (string serstring in serializeddata.Split(';'))
            {
                try
                {
                    switch (count)
                    {
                        case 0: TimeStamp = new DateTime(Convert.ToInt64(serstring)); break;
                        case 1: Instance = (enumIoLinkInstance)Enum.Parse(typeof(enumIoLinkInstance), serstring); break;
                        case 2: Type = (enumIoLinkType)Enum.Parse(typeof(enumIoLinkType), serstring); break;
                        case 3: Mode = (enumIoLinkMode)Enum.Parse(typeof(enumIoLinkMode), serstring); break;
                        case 4: EventErrorCode = serstring; break;
                    }
                }
                catch { }
                count++;
            }
        }
        /// <summary>
        /// Serialize data.
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            StringBuilder sb = new StringBuilder();
            // The time is written as raw ticks and the enums as their names, matching what the
            // string constructor parses back.
            sb.Append(TimeStamp.Ticks.ToString());
            sb.Append(";");
            sb.Append(Instance);
            sb.Append(";");
            sb.Append(Type);
            sb.Append(";");
            sb.Append(Mode);
            sb.Append(";");
            sb.Append(EventErrorCode);
            return sb.ToString();
        }
        /// <summary>
        /// Key built from instance, type and event error code
        /// </summary>
        public string Hashkey
        {
            // The enums are written as their numeric values, e.g. instance 4, type 2 and code
            // "6000" give "4_2_6000", so an entering and a leaving event of the same kind share
            // one key.
            get { return ((int)Instance).ToString() + "_" + ((int)Type).ToString() + "_" + EventErrorCode; }
        }
    }
}
