/*
 * Picks the database gateway implementation from the installed DBManager.dll.config. It returns
 * one gateway and hands a second, separate instance of the same type back through the ref
 * parameter.
 */
using System;
using Norreren.Logging;
using Norreren.PELTERIA.DBManager.ACTSDK;
using Norreren.PELTERIA.DBManager.GMSDK;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DBManager
{
    public sealed class DBGatewayFactory
    {
        private DBGatewayFactory()
        {
        }

        public static DBGateway CreateDBGateway(ref DBGateway reviewDbGateway)
        {
            String configFilepath = GlobalUtils.getInstallDir() + "DBManager.dll.config";
            ConfigFileReader configFileReader = new ConfigFileReader(configFilepath);

            String gatewayType = configFileReader["gatewayType"];
            // The comparison is exact and case-sensitive, so only "ACT" or "GM" selects a gateway.
            if (gatewayType.Equals("ACT"))
            {
                reviewDbGateway = new ACTSDKGateway();
                // This is a new object, distinct from the one stored in reviewDbGateway, so the
                // two gateways share no instance state.
                return new DBManager.ACTSDK.ACTSDKGateway();
            }
            else if (gatewayType.Equals("GM"))
            {
                reviewDbGateway = new GMSDKGateway();
                return new DBManager.GMSDK.GMSDKGateway();
            }
            else
            {
                // Any other value, including an empty one, stops construction with this exception.
                throw new Exception("Unknown gateway type");
            }
        }
    }
}
