using System;
using System.Collections;

namespace Norreren.PELTERIA.Shared.Resources
{
    /// <summary>
    /// Texts of the field maps and the option lists of the combo boxes. The EnumValue of each list
    /// item is the number of the enum (or the setting) the combo box stands for.
    /// </summary>
    public sealed class ResourceUtils
    {
        private ResourceUtils()
        {
        }

        /// <summary>The field-map entry meaning "this field is not synced".</summary>
        public static string getDoNotMapString()
        {
            return ResourceMgr.getResourceString("map.donotmap");
        }

        /// <summary>The "not synced" entry of older field-map files.</summary>
        public static string getDoNotMapOldString()
        {
            return ResourceMgr.getResourceString("map.donotmap.old");
        }

        /// <summary>SyncActivitiesFor choices.</summary>
        public static ArrayList createScheduledForList()
        {
            return CreateList(new string[] { "list.scheduledfor.all", "list.scheduledfor.single" },
                new int[] { (int)SyncActivitiesFor.All, (int)SyncActivitiesFor.Single });
        }

        /// <summary>SyncStartBefore choices.</summary>
        public static ArrayList createActivityStartingList()
        {
            return CreateList(new string[] { "list.activitystarting.anystartdate", "list.activitystarting.thisday", "list.activitystarting.yesterday", "list.activitystarting.lastweek", "list.activitystarting.lastmonth", "list.activitystarting.average" },
                new int[] { (int)SyncStartBefore.AnyStartDate, (int)SyncStartBefore.ThisDay, (int)SyncStartBefore.Yesterday, (int)SyncStartBefore.LastWeek, (int)SyncStartBefore.LastMonth, (int)SyncStartBefore.Average });
        }

        /// <summary>SyncEndAfter choices.</summary>
        public static ArrayList createActivityEndingList()
        {
            return CreateList(new string[] { "list.activityending.anyenddate", "list.activityending.thisday", "list.activityending.yesterday", "list.activityending.tomorrow", "list.activityending.lastweek", "list.activityending.nextweek", "list.activityending.lastmonth", "list.activityending.nextmonth", "list.activityending.average" },
                new int[] { (int)SyncEndAfter.AnyEndDate, (int)SyncEndAfter.ThisDay, (int)SyncEndAfter.Yesterday, (int)SyncEndAfter.Tomorrow, (int)SyncEndAfter.LastWeek, (int)SyncEndAfter.NextWeek, (int)SyncEndAfter.LastMonth, (int)SyncEndAfter.NextMonth, (int)SyncEndAfter.Average });
        }

        /// <summary>NumberHToSync choices.</summary>
        public static ArrayList createNoHToSyncList()
        {
            return CreateList(new string[] { "list.numberhtosync.none", "list.numberhtosync.2", "list.numberhtosync.5", "list.numberhtosync.10", "list.numberhtosync.25", "list.numberhtosync.50", "list.numberhtosync.100", "list.numberhtosync.500", "list.numberhtosync.1000", "list.numberhtosync.all" },
                new int[] { (int)NumberHToSync.None, (int)NumberHToSync._2, (int)NumberHToSync._5, (int)NumberHToSync._10, (int)NumberHToSync._25, (int)NumberHToSync._50, (int)NumberHToSync._100, (int)NumberHToSync._500, (int)NumberHToSync._1000, (int)NumberHToSync._ALL });
        }

        /// <summary>NumberNToSync choices.</summary>
        public static ArrayList createNoNToSyncList()
        {
            return CreateList(new string[] { "list.numberntosync.none", "list.numberntosync.2", "list.numberntosync.5", "list.numberntosync.10", "list.numberntosync.25", "list.numberntosync.50", "list.numberntosync.100", "list.numberntosync.500", "list.numberntosync.1000", "list.numberntosync.allrecords" },
                new int[] { (int)NumberNToSync.None, (int)NumberNToSync._2, (int)NumberNToSync._5, (int)NumberNToSync._10, (int)NumberNToSync._25, (int)NumberNToSync._50, (int)NumberNToSync._100, (int)NumberNToSync._500, (int)NumberNToSync._1000, (int)NumberNToSync.AllRecords });
        }

        /// <summary>SMTPAuthenticationMode choices, in enum order (the form selects by index).</summary>
        public static ArrayList createSMTPAuthenticationModesList()
        {
            return CreateList(new string[] { "list.smtpauthentication.anonymous", "list.smtpauthentication.login", "list.smtpauthentication.cleartext" },
                new int[] { (int)SMTPAuthenticationMode.Anonymous, (int)SMTPAuthenticationMode.Login, (int)SMTPAuthenticationMode.Cleartext });
        }

        /// <summary>Sync intervals; EnumValue is in minutes, 0 = no sync.</summary>
        public static ArrayList createSyncingIntervalsList()
        {
            return CreateList(new string[] { "sync.interval.nosync", "sync.interval.15min", "sync.interval.30min",
                "sync.interval.1hour", "sync.interval.6hour", "sync.interval.12hour", "sync.interval.24hour" },
                new int[] { 0, 15, 30, 60, 360, 720, 1440 });
        }

        /// <summary>Lock the handheld application after N minutes; 0 = never.</summary>
        public static ArrayList createLockAfterList()
        {
            return CreateList(new string[] { "list.lockafter.never", "list.lockafter.1", "list.lockafter.5",
                "list.lockafter.10", "list.lockafter.15", "list.lockafter.30", "list.lockafter.60" },
                new int[] { 0, 1, 5, 10, 15, 30, 60 });
        }

        /// <summary>Disable the handheld application after N days without a sync; 0 = never.</summary>
        public static ArrayList createDisableAfterList()
        {
            return CreateList(new string[] { "list.disableafter.never", "list.disableafter.1", "list.disableafter.3",
                "list.disableafter.7", "list.disableafter.14", "list.disableafter.30" },
                new int[] { 0, 1, 3, 7, 14, 30 });
        }

        /// <summary>The sync servers of the account wizard: first, second, other.</summary>
        public static ArrayList createSyncServersList()
        {
            return CreateList(new string[] { "list.syncserver.first", "list.syncserver.second", "list.syncserver.other" },
                new int[] { 0, 1, 2 });
        }

        /// <summary>The sync servers of the preferences: first, second, other.</summary>
        public static ArrayList createPreferenceSyncServersList()
        {
            return CreateList(new string[] { "list.syncserver.first", "list.syncserver.second", "list.syncserver.other" },
                new int[] { 0, 1, 2 });
        }


        private static ArrayList CreateList(string[] keys, int[] values)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < keys.Length; i++)
            {
                list.Add(new EnumeratedDataSource(ResourceMgr.getResourceString(keys[i]), values[i]));
            }
            return list;
        }
    }
}
