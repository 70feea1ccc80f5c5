/*
 * Holds two lists of names, one of databases and one of SQL servers.
 */
using System;
using System.Collections.Generic;

namespace QUADETOR.Remoting.Structures
{
    public class DBSetting
    {
        public List<String> DBName { get; set; }
        public List<String> SQLServerName { get; set; }
    }
}
