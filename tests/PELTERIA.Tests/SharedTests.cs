using System;
using System.IO;
using Norreren.Logging;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Exceptions;
using Xunit;

namespace PELTERIA.Tests
{
    // Changes the shipped ConfigurationManager.dll.config for a moment, so nothing may run beside it.
    [CollectionDefinition("SharedConfigFile", DisableParallelization = true)]
    public class SharedConfigFileCollection
    {
    }

    [Collection("SharedConfigFile")]
    public class SharedTests
    {
        [Fact]
        public void PasswordRoundTripAndWrongKey()
        {
            Password password = new Password("s3cret pass");
            Assert.NotEqual("s3cret pass", password.EncryptedText);
            Assert.Equal("s3cret pass", password.getDecryptedText());
            Assert.True(password.Equals("s3cret pass"));

            // The key of Password(text, key) is not stored with the text: read back with the default key it fails.
            Password other = new Password();
            other.EncryptedText = new Password("s3cret pass", "another key").EncryptedText;
            Assert.Throws<InvalidPasswordException>(() => other.getDecryptedText());
        }

        [Fact]
        public void ConfigDataValuesFromShippedFileAndMissingKey()
        {
            ConfigDataValues.LoadConfigDataValues();
            Assert.Equal("FB", ConfigDataValues.SyncLogType);
            Assert.True(ConfigDataValues.IsValidConfigDataSize(ConfigDataValues.MaxConfigDataSize));
            Assert.False(ConfigDataValues.IsValidConfigDataSize(ConfigDataValues.MaxConfigDataSize + 1));

            string path = GlobalUtils.getInstallDir() + "ConfigurationManager.dll.config";
            string shipped = File.ReadAllText(path);
            try
            {
                File.WriteAllText(path, shipped.Replace("<add key=\"keepFilesNDays\" value=\"30\" />", ""));
                Exception ex = Assert.Throws<ConfigDataValueNotFoundException>(() => ConfigDataValues.LoadConfigDataValues());
                Assert.Contains("keepFilesNDays", ex.Message);
            }
            finally
            {
                File.WriteAllText(path, shipped);
                ConfigDataValues.LoadConfigDataValues();
            }
        }

        [Fact]
        public void AccountTypeAliasesKeepTheEditionEnding()
        {
            // SyncManager.IsAccountUpgraded compares ToString() endings.
            Assert.EndsWith("Pro", AccountTypeName.ACCOUNTTYPE_NATIVE_IPHONE_PROFESSIONAL.ToString());
            Assert.EndsWith("Basic", AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_BASIC.ToString());
            Assert.EndsWith("Entry", AccountTypeName.ACCOUNTTYPE_WINDOWS_MOBILE_ENTERPRISE.ToString());
            Assert.Equal("SyncNow", SyncMode.SendUpdates.ToString());
        }

        [Fact]
        public void LoggerWritesAndRollsItsFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pelteria-logtest-" + Guid.NewGuid().ToString("N"));
            string file = dir + "\\test.log";
            RollingFileAppender appender = new RollingFileAppender("TestFileAppender", file, 1);
            LogManager.CreateLoggers(new LoggerConfig[] { new LoggerConfig("H1RollTest", new ILogAppender[] { appender }, false) });
            ILogger log = LogManager.GetLogger("H1RollTest");

            log.Debug("not written while extensive logging is off");
            log.Info("first line");
            string path = Path.Combine(dir, "test.log");
            Assert.Contains("INFO H1RollTest - first line", File.ReadAllText(path));
            Assert.DoesNotContain("not written", File.ReadAllText(path));

            string line = new string('x', 1000);
            for (int i = 0; i < 1100; i++)
            {
                log.Warn(line);
            }
            Assert.True(File.Exists(path + ".1"));
            Assert.True(new FileInfo(path + ".1").Length >= 1024 * 1024);
            Assert.True(new FileInfo(path).Length < 1024 * 1024);
            Directory.Delete(dir, true);
        }
    }
}
