using System;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace QUADETOR.Lib
{
    /// <summary>
    /// Level of one named log4net logger, kept as the level's name in
    /// HKEY_CURRENT_USER\SOFTWARE\ENVIS\&lt;regSubKey&gt; under valueName.
    /// </summary>
    public class LogSetting
    {
        private string regSubKey;
        private string valueName;
        private string loggerName;

        public Level Level { get; set; }

        /// <summary>
        /// Reads the stored level; a missing or unknown name leaves defaultLevel.
        /// </summary>
        public LogSetting(string regSubKey, string valueName, string loggerName, Level defaultLevel)
        {
            this.regSubKey = regSubKey;
            this.valueName = valueName;
            this.loggerName = loggerName;
            Level stored = LogManager.GetRepository().LevelMap[RegENVIS.Read(regSubKey, valueName, "")];
            Level = stored == null ? defaultLevel : stored;
        }

        /// <summary>
        /// Applies Level to the logger of this name in the running process.
        /// </summary>
        public void SetLog()
        {
            Logger logger = ((Hierarchy)LogManager.GetRepository()).GetLogger(loggerName) as Logger;
            if (logger != null)
            {
                logger.Level = Level;
            }
        }

        public bool SaveToReg()
        {
            return RegENVIS.writeString(regSubKey, valueName, Level == null ? null : Level.Name);
        }

        public override string ToString()
        {
            return loggerName;
        }
    }
}
