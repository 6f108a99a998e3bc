namespace Norreren.PELTERIA.ConfigurationManager.MUP
{
    /// <summary>
    /// Device security sent with the configuration when security is purchased: lock and disable
    /// the handheld application after the given periods, and whether to wipe its data.
    /// </summary>
    public class PELTERIASecurity
    {
        public int DisableAfter;
        public int LockAfter = 1;
        public bool WipeData;

        public void setDisableAfter(int disableAfter)
        {
            DisableAfter = disableAfter;
        }

        public void setLockAfter(int lockAfter)
        {
            LockAfter = lockAfter;
        }

        public void setWipeData(bool wipeData)
        {
            WipeData = wipeData;
        }
    }
}
