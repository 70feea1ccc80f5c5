using Microsoft.SqlServer.Management.Smo;

namespace QUADETOR.SMO
{
    /// <summary>
    /// Informace o DB (SmoHelper.getDbInformation): server, version, database name and sizes.
    /// </summary>
    public class DbInformation
    {
        public string ServerName;
        public string ServerVersion;
        public string DatabaseName;
        /// <summary>Database size in MB.</summary>
        public double Size;
        /// <summary>Free space in KB.</summary>
        public double SpaceAvailable;

        public DbInformation(Server server, Database database)
        {
            ServerName = server.Name;
            ServerVersion = server.Version.ToString();
            DatabaseName = database.Name;
            Size = database.Size;
            SpaceAvailable = database.SpaceAvailable;
        }
    }
}
