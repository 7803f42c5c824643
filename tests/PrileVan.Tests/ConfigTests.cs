using System;
using System.IO;
using System.Linq;
using PrileVan.core;
using Xunit;

namespace PrileVan.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void CopyDataCarriesTheOldValuesIntoTheNewConfigAndKeepsItsCommentsAndNewKeys()
        {
            string oldConfig = Path.GetTempFileName(), newConfig = Path.GetTempFileName();
            File.WriteAllLines(oldConfig, new[] { "# old", "", "DB_SQL_ENGINE = ORACLE", "EA_USERNAME=someone", "GONE_KEY = x" });
            File.WriteAllLines(newConfig, new[] { "# new comment", "DB_SQL_ENGINE = MYSQL", "", "EA_USERNAME = admin", "NAME_FROM = PrileVan" });

            ConfigManager.CopyData(oldConfig, newConfig);

            Assert.Equal(new[] { "# new comment", "DB_SQL_ENGINE = ORACLE", "", "EA_USERNAME = someone", "NAME_FROM = PrileVan" }, File.ReadAllLines(newConfig));
        }

        [Fact]
        public void SettingsSkipCommentsAndBlankLines()
        {
            string file = Path.Combine(Service.Dir, "arquehub.config");
            string shipped = File.ReadAllText(file);
            try
            {
                File.WriteAllLines(file, new[] { "# EMAIL_FROM = commented@localhost", "", "   ", "EMAIL_FROM = real@localhost", "#NAME_FROM = Nobody", "LOGGER_LEVEL = OFF" });
                ConfigManager cm = new ConfigManager();
                Assert.Equal("real@localhost", cm.EMAIL_FROM);
                Assert.Null(cm.NAME_FROM);
            }
            finally
            {
                File.WriteAllText(file, shipped);
            }
        }
    }

    public class LoggerTests
    {
        static string Folder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void LevelFilterWritesOnlyTheLevelsAtOrAboveTheSetting()
        {
            foreach (var level in new[] { ("ERROR", "E"), ("INFO", "IE"), ("DEBUG", "DIE"), ("OFF", "") })
            {
                string folder = Folder();
                Logger logger = new Logger(folder, "30", "1", level.Item1);
                logger.log("DEBUG", "D");
                logger.log("INFO", "I");
                logger.log("ERROR", "E");
                string written = string.Concat(Directory.GetFiles(folder).SelectMany(File.ReadAllLines).Select(l => l.Substring(l.Length - 1)));
                Assert.Equal(level.Item2, written);
            }
        }

        [Fact]
        public void DeleteOlderRemovesOnlyTheFilesOlderThanTheSetDays()
        {
            string folder = Folder();
            File.WriteAllText(folder + "old.log", "old");
            File.WriteAllText(folder + "new.log", "new");
            File.SetCreationTime(folder + "old.log", DateTime.Now.AddDays(-31));
            File.SetLastWriteTime(folder + "old.log", DateTime.Now.AddDays(-31));

            new Logger(folder, "30", "1", "OFF").deleteOlder();

            Assert.Equal(new[] { folder + "new.log" }, Directory.GetFiles(folder));
        }
    }
}
