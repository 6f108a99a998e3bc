using System.Threading;
using Norreren.PELTERIA.Shared;
using PELTERIAServiceMonitor;
using Xunit;

namespace PELTERIA.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void MonitorRestartWaitsWhileSyncInProcess()
        {
            GlobalUtils.setRegistryValue("Software\\Norreren\\PELTERIA", "SyncInProcess", 1);
            GlobalUtils.setRegistryValue("Software\\Norreren\\PELTERIA", "ReviewInProcess", 0);
            var restart = new Thread(new SyncMonitor().RestartSyncService);
            restart.Start();
            Assert.False(restart.Join(7000));

            GlobalUtils.setRegistryValue("Software\\Norreren\\PELTERIA", "SyncInProcess", 0);
            Assert.True(restart.Join(15000));
        }
    }
}
