using System;
using System.Collections;
using System.Collections.Generic;
using Tapi32;

namespace Norreren.PELTERIA.Tapi2Lib
{
    /// <summary>
    /// A TAPI 2 line application: initialized on construction, used by CLocations and CCountries
    /// to read the dialing locations and the country list.
    /// </summary>
    public class CTapi
    {
        public enum LineInitializeExOptions
        {
            LINEINITIALIZEEXOPTION_USEHIDDENWINDOW = 1,
            LINEINITIALIZEEXOPTION_USEEVENT = 2,
            LINEINITIALIZEEXOPTION_USECOMPLETIONPORT = 3
        }

        private IntPtr m_lineApp;
        private uint m_apiVersion;

        public CTapi(string friendlyAppName, uint apiVersion, IntPtr appHandle, LineInitializeExOptions options)
        {
            int numDevs;
            m_apiVersion = apiVersion;
            int result = Tapi.lineInitializeEx(out m_lineApp, appHandle, friendlyAppName, out numDevs, ref m_apiVersion, (int)options);
            if (result != Tapi.LINEERR_OK)
            {
                throw new ApplicationException("lineInitializeEx failed: " + result);
            }
        }

        /// <summary>Ends the line application that the constructor initialized.</summary>
        public void Shutdown()
        {
            Tapi.lineShutdown(m_lineApp);
        }

        internal IntPtr LineApp
        {
            get { return m_lineApp; }
        }

        internal uint ApiVersion
        {
            get { return m_apiVersion; }
        }
    }

    /// <summary>
    /// The dialing locations of this computer and the ID of the current one.
    /// </summary>
    public class CLocations
    {
        private int m_currentLocation;
        private ArrayList m_locationList = new ArrayList();

        public CLocations(CTapi tapi)
        {
            LineTranslateCaps caps;
            int result = Tapi.lineGetTranslateCaps(tapi.LineApp, tapi.ApiVersion, out caps);
            if (result != Tapi.LINEERR_OK)
            {
                throw new ApplicationException("lineGetTranslateCaps failed: " + result);
            }
            m_currentLocation = caps.CurrentLocationID;
            foreach (LineLocationEntry entry in caps.Locations)
            {
                m_locationList.Add(new Location(entry.PermanentLocationID, entry.LocationName, entry.CountryCode, entry.CountryID));
            }
        }

        public int CurrentLocation
        {
            get { return m_currentLocation; }
        }

        public IEnumerable LocationList
        {
            get { return m_locationList; }
        }
    }

    public class Location
    {
        public Location(int id, string name, int countryCode, int countryID)
        {
            ID = id;
            Name = name;
            CountryCode = countryCode;
            CountryID = countryID;
        }

        public int ID;
        public string Name;
        public int CountryCode;
        public int CountryID;
    }

    /// <summary>
    /// The TAPI country list.
    /// </summary>
    public class CCountries
    {
        private ArrayList m_countryList = new ArrayList();

        public CCountries(CTapi tapi)
        {
            List<LineCountryEntry> countries;
            int result = Tapi.lineGetCountry(0, tapi.ApiVersion, out countries);
            if (result != Tapi.LINEERR_OK)
            {
                throw new ApplicationException("lineGetCountry failed: " + result);
            }
            foreach (LineCountryEntry entry in countries)
            {
                m_countryList.Add(new CCountry(entry.CountryID, entry.CountryName, entry.CountryCode));
            }
        }

        public IEnumerable CountryList
        {
            get { return m_countryList; }
        }
    }

    public class CCountry
    {
        public CCountry(int id, string name, int countryCode)
        {
            ID = id;
            Name = name;
            CountryCode = countryCode;
        }

        public int ID;
        public string Name;
        public int CountryCode;
    }
}
