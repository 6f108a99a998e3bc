// Stand-in for Windows TAPI 2 (tapi32.dll), which these machines lack. It answers the three line-device calls
// that Norreren.PELTERIA.Tapi2Lib makes (lineInitializeEx, lineGetTranslateCaps, lineGetCountry) from the
// registry keys in which Windows keeps the dialing locations and the country list:
//   HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Locations
//       CurrentID (DWORD); subkeys Location<N>: ID (DWORD), Name, Country (DWORD, a country ID), AreaCode
//   HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Country List\<country ID>
//       Name, CountryCode (DWORD)
// Under Mono the registry is Mono's own (MONO_REGISTRY_PATH moves it). Missing keys mean no locations and no
// countries.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Tapi32
{
    public class LineLocationEntry
    {
        public int PermanentLocationID;
        public string LocationName;
        public int CountryCode;
        public int CountryID;
        public string CityCode;
    }

    public class LineTranslateCaps
    {
        public int CurrentLocationID;
        public List<LineLocationEntry> Locations = new List<LineLocationEntry>();
    }

    public class LineCountryEntry
    {
        public int CountryID;
        public int CountryCode;
        public string CountryName;
    }

    public static class Tapi
    {
        public const int LINEERR_OK = 0;
        public const int LINEERR_INVALAPPHANDLE = -0x7FFFFFFE;
        private const string TelephonyKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony";
        private static int s_nextLineApp = 1;
        private static readonly HashSet<IntPtr> s_lineApps = new HashSet<IntPtr>();

        public static int lineInitializeEx(out IntPtr lineApp, IntPtr instance, string friendlyAppName, out int numDevs,
            ref uint apiVersion, int options)
        {
            lock (s_lineApps)
            {
                lineApp = new IntPtr(s_nextLineApp++);
                s_lineApps.Add(lineApp);
            }
            numDevs = 0;
            return LINEERR_OK;
        }

        public static int lineShutdown(IntPtr lineApp)
        {
            lock (s_lineApps)
            {
                return s_lineApps.Remove(lineApp) ? LINEERR_OK : LINEERR_INVALAPPHANDLE;
            }
        }

        public static int lineGetTranslateCaps(IntPtr lineApp, uint apiVersion, out LineTranslateCaps caps)
        {
            caps = new LineTranslateCaps();
            if (!IsOpen(lineApp)) return LINEERR_INVALAPPHANDLE;
            using (RegistryKey locations = Registry.LocalMachine.OpenSubKey(TelephonyKey + @"\Locations"))
            {
                if (locations == null) return LINEERR_OK;
                caps.CurrentLocationID = Convert.ToInt32(locations.GetValue("CurrentID", 0));
                foreach (string name in locations.GetSubKeyNames())
                {
                    using (RegistryKey loc = locations.OpenSubKey(name))
                    {
                        LineLocationEntry e = new LineLocationEntry();
                        e.PermanentLocationID = Convert.ToInt32(loc.GetValue("ID", 0));
                        e.LocationName = (string)loc.GetValue("Name", "");
                        e.CountryID = Convert.ToInt32(loc.GetValue("Country", 0));
                        e.CityCode = (string)loc.GetValue("AreaCode", "");
                        LineCountryEntry country = Country(e.CountryID);
                        e.CountryCode = country == null ? 0 : country.CountryCode;
                        caps.Locations.Add(e);
                    }
                }
            }
            return LINEERR_OK;
        }

        /// <summary>Country 0 asks for the whole list.</summary>
        public static int lineGetCountry(int countryID, uint apiVersion, out List<LineCountryEntry> countries)
        {
            countries = new List<LineCountryEntry>();
            using (RegistryKey list = Registry.LocalMachine.OpenSubKey(TelephonyKey + @"\Country List"))
            {
                if (list == null) return LINEERR_OK;
                foreach (string name in list.GetSubKeyNames())
                {
                    int id;
                    if (int.TryParse(name, out id) && (countryID == 0 || countryID == id)) countries.Add(Country(id));
                }
            }
            return LINEERR_OK;
        }

        private static bool IsOpen(IntPtr lineApp)
        {
            lock (s_lineApps)
            {
                return s_lineApps.Contains(lineApp);
            }
        }

        private static LineCountryEntry Country(int id)
        {
            using (RegistryKey c = Registry.LocalMachine.OpenSubKey(TelephonyKey + @"\Country List\" + id))
            {
                if (c == null) return null;
                LineCountryEntry e = new LineCountryEntry();
                e.CountryID = id;
                e.CountryName = (string)c.GetValue("Name", "");
                e.CountryCode = Convert.ToInt32(c.GetValue("CountryCode", 0));
                return e;
            }
        }
    }
}
