/*
 * Static helpers for ASCII byte/string conversion, lenient number parsing that returns 0 on
 * failure, a two-decimal "ultra" text format for floats, token splitting, resource label lookup
 * and error reporting, shell launching and XML attribute reading. NextString is the shared
 * tokenizer: ToUltraFloat uses it to split at the decimal point, and GetLabel and ShowErrorMessage
 * use it to consume pipe-separated fill data one piece per %sN placeholder. Every parser catches
 * its own exceptions, so callers get 0 or "" instead of an error and cannot tell a real zero from
 * a failed conversion.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using CWGenericBase;

using System.Xml;

namespace CWIoLinkCommunication
{
    #region CToolFunctions helpclass for string/resource handling

    internal class CToolFunctions
    {
        #region string helpers

        public static byte[] StringToByte(string data)
        {
            byte[] res;
            // Encoding.ASCII replaces every character outside the 7-bit range with '?', so such
            // text does not survive a round trip through ByteToString.
            res = System.Text.Encoding.ASCII.GetBytes(data);

            return res;
        }
        //
        public static string ByteToString(byte[] data)
        {
            string res = "";
            // A null array gives "", and the text is cut at the first NUL, so a zero-padded buffer
            // such as "AB\0\0" yields "AB".
            if(data != null)
            {
                res = System.Text.Encoding.ASCII.GetString(data);
                int pos = res.IndexOf("\0");
                if(pos >= 0)
                    res = res.Substring(0, pos);
            }
            return res;
        }

        internal static int HexStringToInt(string data)
        {
            int res = 0;
            try
            {
                // Parses hexadecimal, e.g. "1F" gives 31; invalid text also gives 0, so the result
                // cannot be told apart from a real "0".
                res = Convert.ToInt32(data, 16);
            }
            catch
            {
                res = 0;
            }
            return res;
        }

        internal static int ToInt(object data)
        {
            int res = 0;

            if(data is string)
            {
                // Only unsigned digit strings are converted; a sign, space or decimal point gives
                // 0, and a digit string too large for int overflows into the catch and also gives
                // 0.
                if(Regex.IsMatch((string)data, "^[0-9]+$"))
                {
                    try
                    {
                        res = Convert.ToInt32(data);
                    }
                    catch
                    {
                        res = 0;
                    }
                }
            }
            else
            {
                // Non-string values go straight to Convert.ToInt32, so a float or double is
                // rounded rather than truncated, and null gives 0.
                try
                {
                    res = Convert.ToInt32(data);
                }
                catch
                {
                    res = 0;
                }
            }

            return res;
        }
        /// <summary>
        /// tries to convert to float
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal static float ToFloat(object data)
        {
            float res = 0;

            try
            {
                // Strings are parsed with the current culture, so the accepted decimal separator
                // depends on the machine settings.
                res = Convert.ToSingle(data);
            }
            catch
            {
                res = 0;
            }

            return res;
        }

        internal static float ToUltraFloat(string data)
        {
            float res = 0;
            int db, kb;

            try
            {
                // The part before the first '.' becomes the whole number; ToInt accepts only
                // digits, so a leading minus sign makes that part 0.
                db = ToInt(NextString(ref data, "."));
                if(data != "")
                {
                    // The fraction is forced to exactly two digits: "3.456" keeps "45", and "12.5"
                    // pads to "50", giving 12.5.
                    if(data.Length > 1)
                    {
                        data = data.Substring(0, 2);
                    }
                    else
                    {
                        data += "0";
                    }
                    kb = ToInt(data);
                }
                else
                {
                    kb = 0;
                }
                // The fraction digits are hundredths, e.g. db 3 and kb 45 give 3.45.
                res = db + (kb / 100f);
            }
            catch
            {
                res = 0;
            }

            return res;
        }

        internal static string FloatToUltraString(float data)
        {
            string res = "";
            int db, kb;

            try
            {
                db = (int)data;
                // Converting the float to decimal keeps at most seven significant digits, so 2.35f
                // yields exactly 0.35 and kb becomes 35 rather than a float value just below it.
                kb = (int)(((decimal)data - db) * 100);

                res = kb.ToString("00").Trim();
                if(res.Length > 1)
                {
                    res = res.Substring(0, 2);
                }
                // A zero fraction is dropped so whole numbers carry no decimal point: 3.0f gives
                // "3", while 12.5f gives kb 50 and "12.50".
                if(ToInt(res) == 0)
                {
                    res = "";
                }
                else
                {
                    res = "." + res;
                }

                res = db.ToString() + res;
            }
            catch
            {
                res = "";
            }
            return res;
        }

        internal static string FloatToUltraFailureAmpString(float data)
        {
            string res = "";
            int db, kb;

            try
            {
                db = (int)data;
                kb = (int)(((decimal)data - db) * 100);

                res = kb.ToString("00").Trim();
                // Only the tenths digit is kept, truncated rather than rounded, and the point is
                // always written: 2.37f gives "2.3" and 5.0f gives "5.0".
                res = res.Substring(0, 1);
                res = "." + res;

                res = db.ToString() + res;
            }
            catch
            {
                res = "";
            }
            return res;
        }

        internal static string NextString(ref string txt, string sign)
        {
            int signpos;
            string res = "";

            // The text is split at the first separator: the trimmed head is returned and the
            // trimmed rest stays in txt. With no separator, the whole text is returned and txt is
            // emptied, which is what ends the fill loops in GetLabel and ShowErrorMessage. A null
            // txt throws.
            signpos = txt.IndexOf(sign);
            if(signpos >= 0)
            {
                res = txt.Substring(0, signpos);
                txt = txt.Substring(signpos + sign.Length);
            }
            else
            {
                res = txt;
                txt = "";
            }
            txt = txt.Trim();
            return res.Trim();
        }
        #endregion
        #region resource helpers
        //
        internal static string GetLabel(PacResource resource, string scope, string entryname, string defvalue, string filldata, bool doxmltagging)
        {
            string res = "";

            int count = 1;
            // A null or empty resource entry both fall back to defvalue.
            res = resource.GetResourceLabel(scope, entryname);
            if(res == null)
            {
                res = defvalue;
            }
            else if(res == "")
            {
                res = defvalue;
            }

            // Resource text stores line breaks as the two characters backslash and n; these are
            // turned into real newlines.
            res = res.Replace("\\n", "\n");

            if(doxmltagging)
            {
                // Double quotes are escaped so the label can sit inside an XML attribute value.
                res = res.Replace("\"", "&quot;");
            }

            // Each pipe-separated piece replaces the next numbered placeholder: filldata "Pump|42"
            // replaces %s1 with "Pump" and %s2 with "42".
            while(filldata != "")
            {
                res = res.Replace("%s" + count.ToString(), NextString(ref filldata, "|"));
                count++;
            }

            return res;
        }
        //
        internal static string GetLabel(PacResource resource, string entryname, string defvalue, bool doxmltagging)
        {
            // This overload uses no scope and does no placeholder filling.
            string res = resource.GetResourceLabel(entryname);
            if (res == null)
                res = defvalue;
            else if (res == "")
                res = defvalue;

            res = res.Replace("\\n", "\n");

            if (doxmltagging)
                res = res.Replace("\"", "&quot;");

            return res;
        }
        //
        internal static string GetLabel(PacResource resource, string menustr)
        {
            // A missing label shows as "#name#", which keeps the missing entry visible in the UI.
            return GetLabel(resource, menustr, "#" + menustr + "#", true);
        }
        //
        internal static void ShowErrorMessage(CWBaseDTM dtm, string entryname, string filldata)
        {
            // The label is fetched without quote escaping, because it is shown as a message and
            // not embedded in XML.
            string info = GetLabel(dtm.Resource, entryname, "#" + entryname + "#", false);

            int count = 1;
            while (filldata != "")
            {
                info = info.Replace("%s" + count.ToString(), NextString(ref filldata, "|"));
                count++;
            }
            // The text is handed to the DTM's OnErrorMessage event rather than shown directly.
            dtm.Events.OnErrorMessage(info);
        }
        //
        #endregion
        #region file helpers
        //
        internal static bool RunShellExecute(string file)
        {
            bool res = false;
            Process pg = new Process();
            pg.StartInfo.ErrorDialog = true;
            pg.StartInfo.FileName = file;
            // Shell execution lets file be a document opened by its associated program.
            // ErrorDialog asks the shell to show its own dialog when the start fails.
            pg.StartInfo.UseShellExecute = true;
            try
            {
                // The result is true only when Start does not throw; the started process is not
                // waited for.
                pg.Start();
                res = true;
            }
            catch{}
            return res;
        }
        
        /// <summary>
        ///     Retrieves the value of an attribute of a Xml-node
        /// </summary>
        /// <param name="element">the XmlNode being examined for thr attribute</param>
        /// <param name="attribute">the name of the attribute</param>
        /// <param name="defaultvalue">a default value, in case the attribute doesn't exist</param>
        /// <returns></returns>
        public static string GetAttribute(XmlElement element, string attribute, string defaultvalue)
        {
            string value = defaultvalue;
            // The default is used only when the attribute is absent; an attribute that is present
            // but empty returns "".
            if (element.HasAttribute(attribute))
            {
                value = element.Attributes[attribute].Value;
            }
            return value;
        }

        #endregion
    }
    #endregion

}
