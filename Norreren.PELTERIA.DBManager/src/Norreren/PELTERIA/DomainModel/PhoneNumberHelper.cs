/*
 * Turns a handheld phone string of the form "[countryCode]formatted number" into ACT PhoneNumber
 * values. The constructor first reads the default country code and name from the current telephony
 * location, then releases the telephony session. It then parses the bracketed country code and
 * strips formatting characters to get the raw digits. Create builds a new PhoneNumber using the
 * default mask for the resolved country. Update overwrites an existing PhoneNumber, keeping its
 * own mask. When parsing fails, the telephony location's country code is used instead.
 */
using System;
using System.Text;
using Act.Framework.Phones;
using Norreren.Logging;
using Norreren.PELTERIA.Tapi2Lib;

namespace Norreren.PELTERIA.DomainModel
{
    public class PhoneNumberHelper
    {
        //PELTERIA Phone Strings; {Formatting characters used by the handheld client:   ()-.<space>
        public static readonly char[] PELTERIAFormattingSymbols = new char[] { '(', ')', '.', '-', ' ' };

        private string m_rawNumber;

        /// <summary>
        /// ACT phone manager, used only by Create to look up countries and their default masks.
        /// </summary>
        private PhoneManager m_pm;
        private string m_friendlyAppName;        
        private uint m_TapiVersion;
        private IntPtr m_AppHandle;
        /// <summary>
        /// Telephony session. It is valid only inside the constructor, because it is shut down
        /// right after the default country lookup.
        /// </summary>
        private CTapi m_CTapi;

        /// <summary>
        /// Starts at -1 but is always overwritten by the constructor with the parsed code or the
        /// default.
        /// </summary>
        private int m_countryCode = -1;
        private string m_defaultCountryName = "";
        private int m_defaultCountryCode = 1;

        private static readonly Norreren.Logging.ILogger log = Norreren.Logging.LogManager.GetLogger("DBManager");

        public PhoneNumberHelper(string pelteriaPhoneNumber, PhoneManager pm)
        {
            m_pm = pm;
            // Runs before getCountryCode, so a parse failure there falls back to the telephony
            // location's code.
            m_defaultCountryCode = this.getDefaultCountryCode();            
            // The TAPI session is needed only by getDefaultCountryCode and getDefaultCountryName,
            // both of which have already run at this point.
            m_CTapi.Shutdown();
            m_countryCode = this.getCountryCode(pelteriaPhoneNumber);
            m_rawNumber = this.getRawNumber(pelteriaPhoneNumber);
        }

        public void Update(PhoneNumber pn)
        {
            pn.RawNumber = m_rawNumber;
            if (pn.Mask != null)
            {
                pn.FormattedNumber = this.getFormattedNumber(pn.Mask.MaskText);
            }
            else
            {
                pn.FormattedNumber = pn.RawNumber;
            }

            // A zero or negative parsed code falls back to the telephony default, which can itself
            // be 0 when no location matched.
            if (m_countryCode > 0)
            {
                pn.CountryCode = m_countryCode;
            }
            else
            {
                pn.CountryCode = m_defaultCountryCode;
            }
        }

        public PhoneNumber Create()
        {
            // Only a negative parsed code, such as "[-5]", is replaced here. Because m_countryCode
            // is changed in place, getDefaultMask then searches by the default code.
            if (m_countryCode < 0)
            {
                m_countryCode = m_defaultCountryCode;
            }

            Mask m = this.getDefaultMask(m_pm);
            String formattedNumber;
            if(m != null)
            {                
                formattedNumber = this.getFormattedNumber(m.MaskText);
            }
            else
            {                
                formattedNumber = m_rawNumber;
            }
            PhoneNumber pn = new PhoneNumber(formattedNumber, m_rawNumber, m, m_countryCode);

            return pn;
        }

        /// <summary>
        /// extract countryCode XML in following format 
        /// <RawPhoneNumber>[countryCode]Formatted number</RawPhoneNumber>
        /// Example for US is:  <RawPhoneNumber>[1](555)555-0100</RawPhoneNumber>
        /// </summary>
        /// <param name="pelteriaPhoneNumber"></param>
        private int getCountryCode(string pelteriaPhoneNumber)
        {
            // On any parse failure this value, the telephony location's code, is returned.
            int defCountryCode = m_defaultCountryCode;
            // If either bracket is missing, IndexOf returns -1 and the Substring call below
            // throws. That exception is caught, and the default is kept.
            int indexStart = pelteriaPhoneNumber.IndexOf("[");
            int indexEnd = pelteriaPhoneNumber.IndexOf("]");
            try
            {
                // Example: for "[1](555)555-0100", indexStart is 0 and indexEnd is 2, so
                // Substring(1, 1) gives "1". Text outside Int16 range, or text that is not a
                // number, also falls into the catch.
                defCountryCode = Convert.ToInt16(pelteriaPhoneNumber.Substring(indexStart + 1, indexEnd - indexStart - 1));
            }
            catch (Exception ex)
            {
                log.Warn(String.Format("PhoneNumberHelper:GetCountryCode error - default country code {0} will be returned: {1}. Unsupported phone format or client version is too old.", defCountryCode, ex.Message));
            }

            log.Info(String.Format("Country Code found:{0}", defCountryCode));
            return defCountryCode;
        }

        private int getDefaultCountryCode()
        {
            m_friendlyAppName = "CTapi";
            m_AppHandle = IntPtr.Zero;

            m_TapiVersion = 0x00020000;
            //Create CTapi instance
            m_CTapi = new CTapi(m_friendlyAppName, m_TapiVersion, m_AppHandle, CTapi.LineInitializeExOptions.LINEINITIALIZEEXOPTION_USEHIDDENWINDOW);

            //Get Current Location
            CLocations clocations = new CLocations(m_CTapi);

            int curLoc;
            // A current location of 0 is treated as the first location in the list.
            if (clocations.CurrentLocation == 0)
            {
                curLoc = 1;
            }
            else
            {
                curLoc = clocations.CurrentLocation;
            }
            Location loc;
            int i = 0;
            // Locations are counted from 1 in enumeration order, and the one at position curLoc is
            // selected.
            foreach (var loctmp in clocations.LocationList)
            {
                i++;
                loc = (Location)loctmp;
                if (i == curLoc)
                {
                    m_defaultCountryName = getDefaultCountryName(loc);

                    return loc.CountryCode;
                }
            }

            // No location at that position: the code becomes 0 and m_defaultCountryName stays "".
            return 0;
        }

        private string getDefaultCountryName(Location location)
        {
            //Create a Country Instance 
            CCountries countries = new CCountries(m_CTapi);

            foreach (var country in countries.CountryList)
            {
                CCountry c = (CCountry)country;
                // The location refers to its country by ID, and the country's display name is what
                // getDefaultMask compares against ACT country names.
                if (c.ID == location.CountryID)
                {
                    return c.Name;
                }
            }

            return "";
        }

        /// <summary>
        /// Fills a mask from left to right with digits from m_rawNumber. '#' and '%' each take the
        /// next digit, '@' ends output, and a backslash makes the following '#', '%' or backslash
        /// literal. Other characters are copied as they are. Output stops as soon as the digits run
        /// out, which drops any literal characters after the last one used. Example: mask "(###)
        /// ###-####" with raw "5555550100" gives "(555) 555-0100", while raw "55555" gives "(555)
        /// 55".
        /// </summary>
        private string getFormattedNumber(string maskText)
        {
            int numberIterator = 0;
            bool skipRest = false;

            StringBuilder sb = new StringBuilder();

            bool escapeNextChar = false;
            for (int maskIterator = 0; maskIterator < maskText.Length; maskIterator++)
            {
                if (skipRest || numberIterator > m_rawNumber.Length - 1)
                {
                    break;
                }                

                switch (maskText[maskIterator])
                {
                    case '@':
                        skipRest = true;
                        break;
                    case '%':
                        if (escapeNextChar)
                        {
                            sb.Append('%');
                        }
                        else
                        {
                            sb.Append(m_rawNumber[numberIterator]);
                            ++numberIterator;
                        }
                        escapeNextChar = false;
                        break;
                    case '#':
                        if (escapeNextChar)
                        {
                            sb.Append('#');
                        }
                        else
                        {
                            sb.Append(m_rawNumber[numberIterator]);
                            ++numberIterator;
                        }
                        escapeNextChar = false;
                        break;
                    case '\\':
                        if (escapeNextChar)
                        {
                            sb.Append('\\');
                            escapeNextChar = false;
                        }
                        else
                        {
                            // A lone backslash at the very end of the mask emits '%'.
                            if (maskIterator == maskText.Length - 1)
                            {
                                sb.Append('%');                                
                                escapeNextChar = false;
                            }
                            else
                            {
                                escapeNextChar = true;
                            }
                        }
                        break;
                    default:
                        // A backslash before an ordinary character is dropped, because the
                        // character is appended and the escape is cleared.
                        sb.Append(maskText[maskIterator]);
                        escapeNextChar = false;
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the default mask of the first ACT country whose code matches m_countryCode, or
        /// null if none matches. When that country is not the telephony country but shares the
        /// default code, the telephony country's mask is used instead. Otherwise the matched
        /// country's own mask is used. Only the first code match is considered, so the order of
        /// countries decides the result.
        /// </summary>
        private Mask getDefaultMask(PhoneManager pm)
        {
            Mask m = null;

            Country[] countries = pm.GetAllCountries();
            int countryCode = -1;
            foreach (Country c in countries)
            {
                countryCode = pm.GetCountryCodeFromCountry(c.Name);
                if (m_countryCode == countryCode && c.Name.Equals(m_defaultCountryName))
                {
                    m = pm.GetDefaultMask(c.Name, true);
                    break;
                }
                else if (m_countryCode == countryCode && m_countryCode == m_defaultCountryCode)
                {
                    m = pm.GetDefaultMask(m_defaultCountryName, true);
                    break;
                }
                else if (m_countryCode == countryCode)
                {
                    m = pm.GetDefaultMask(c.Name, true);
                    break;
                }
            }

            return m;
        }

        private string getRawNumber(string pelteriaPhoneNumber)
        {
            // With no ']' the index is -1, so scanning starts at position 0 and the whole string
            // is used.
            int indexStart = pelteriaPhoneNumber.IndexOf("]");
            
            StringBuilder sb = new StringBuilder();
            try
            {
                for (int i = indexStart + 1; i < pelteriaPhoneNumber.Length; i++)
                {
                    string s = pelteriaPhoneNumber.Substring(i, 1);
                    // Only the five handheld formatting symbols are removed, so digits and any
                    // other characters, such as '+' or letters, are kept. Example:
                    // "[1](555)555-0100" becomes "5555550100".
                    if (s.IndexOfAny(PELTERIAFormattingSymbols) == -1)
                    {
                        sb.Append(s);
                    }
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                log.Warn("PhoneNumberHelper:getRawNumber error - " + ex.Message);
            }

            // Reached only if the loop throws. The unmodified input, including any bracketed code,
            // is then returned.
            return pelteriaPhoneNumber;
        }
    }
}
