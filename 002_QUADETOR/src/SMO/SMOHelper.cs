using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System.ServiceProcess;
using log4net;

namespace QUADETOR.SMO
{
    public static class SmoHelper
    {
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SmoHelper));

        /// <summary>
        /// Vrací seznam instancí SQLServeru na DB.
        /// </summary>
        /// <param name="fastLocal">Pokud je true probíhá pouze rychlé testování na místní počítač, 
        /// jinak se testují i vzdálené DB.</param>
        /// <param name="onlyLocal">Pokud je fastLocal false, tento parametr se nepoužívá. 
        /// Pokud je fastLocal false a parametr onlyLocal true testuje se jen místní DB.</param>
        /// <returns>Seznam instancí.</returns>
        public static List<string> getServerEnumeration(bool fastLocal, bool onlyLocal)
        {
            List<string> retVal = new List<string>();
            try
            {
                if (!fastLocal)
                {
                    // sdk umí hledat bohužel jen Microsoft instance. ':('
                    DataTable srvTbl = SmoApplication.EnumAvailableSqlServers(onlyLocal);
                    string serName;
                    foreach (DataRow row in srvTbl.Rows)
                    {
                        try
                        {
                            serName = row["name"] as string;
                            if (serName != null && !retVal.Contains(serName))
                            {
                                retVal.Add(serName);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }
                    }
                }
                // ale dohledat se dají i opensource (a další) instance, které byly do registrů zaneseny MSem.
                // Dohledaeme je a přidáme.
                // x64 OS
                addByReg(@"SOFTWARE\Microsoft\Microsoft SQL Server", ref retVal);
                // x86 OS
                addByReg(@"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server", ref retVal);
            }
            catch (Exception exc)
            {
                log.Error(exc);
            }
            return retVal;
        }

        /// <summary>
        /// Metoda přidá dohledané instance SQLServeru na DB z registrů.
        /// </summary>
        /// <param name="reg">Cesta k registrům.</param>
        /// <param name="Values">Seznam, přidávají se do něj dohledané instance.</param>
        private static void addByReg(string reg, ref List<string> Values)
        {
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg);
            if (rk == null)
            {
                return;
            }
            string[] nameOfSubkeys = (string[])rk.GetValue("InstalledInstances");
            if (nameOfSubkeys != null && nameOfSubkeys.Length > 0)
            {
                string inst;
                foreach (var item in nameOfSubkeys)
                {
                    inst = "";
                    if (item == "MSSQLSERVER")
                    {
                        inst = Environment.MachineName;
                    }
                    else
                    {
                        inst = Environment.MachineName + "\\" + item;
                    }
                    if (!Values.Contains(inst))
                    {
                        Values.Add(inst);
                    }
                }
                return;
            }
            log.Debug(string.Format("Registry key '{0}' is empty or does not exist.", reg));
        }

        /// <summary>
        /// Vrací seznam všech uživatelských a updatovatelných DB.
        /// </summary>
        /// <param name="serverInstance">Instance SQLServeru.</param>
        /// <param name="userName">Uživatelské jméno SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <param name="password">Heslo SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <returns>Seznam DB.</returns>
        public static List<string> getDatabaseEnumeration(string serverInstance, string userName, string password)
        {
            string dbgMsg = string.Format("getdatabaseEnumeration({1}, {0}, xxxx): ", userName, serverInstance);
            string infMsg = null;
            List<string> retVal = new List<string>();
            try
            {
                Server server = getServer(serverInstance, userName, password);

                foreach (Database database in server.Databases)
                {
                    // není systémová databáze.
                    if (!database.IsSystemObject)
                    {
                        // není databáze reportů.
                        if (!database.Name.Contains("ReportServer"))
                        {
                            // je přístupná
                            if (!database.IsAccessible)
                            {
                                dbgMsg += string.Format("Db:{0} not accessible, ", database.Name);
                                continue;
                            }
                            // je updatovatelná.
                            if (!database.IsUpdateable)
                            {
                                dbgMsg += string.Format("Db:{0} not updatable, ", database.Name);
                                continue;
                            }

                            retVal.Add(database.Name);

                            infMsg = string.Format("getdatabaseEnumeration({1}, {0}, xxxx): ", userName, serverInstance);
                            // Nemá db_ownera.
                            if (!database.IsMember("db_owner"))
                            {
                                // Nemá reader.
                                if (!database.IsMember("db_datareader"))
                                {
                                    infMsg += string.Format("Db:{0} not datareader, ", database.Name);
                                }
                                // Nemá writer.
                                else if (!database.IsMember("db_datawriter"))
                                {
                                    infMsg += string.Format("Db:{0} not datawriter, ", database.Name);
                                }
                                else
                                {
                                    // Nemá ddl.
                                    if (!database.IsMember("db_ddladmin"))
                                    {
                                        infMsg += string.Format("Db:{0} not ddladmin, ", database.Name);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);
            }
            log.Debug(dbgMsg);
            if (infMsg != null) log.Info(infMsg);
            return retVal;
        }

        /// <summary>
        /// Vrací zda daný uživatel má právo vytvářet nové doubaze.
        /// </summary>
        /// <param name="serverInstance">Instance SQLServeru.</param>
        /// <param name="userName">Uživatelské jméno SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <param name="password">Heslo SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <returns></returns>
        public static bool CanCreateDB(string serverInstance, string userName, string password)
        {
            return HaveRole(serverInstance, userName, password, FixedServerRoles.DBCreator);
        }

        /// <summary>
        /// Vrací zda daný uživatel má právo vytvářet nové doubaze.
        /// </summary>
        /// <param name="serverInstance">Instance SQLServeru.</param>
        /// <param name="userName">Uživatelské jméno SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <param name="password">Heslo SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <param name="role">Role která je testována.</param>
        /// <returns></returns>
        public static bool HaveRole(string serverInstance, string userName, string password, FixedServerRoles role)
        {
            try
            {
                if (string.IsNullOrEmpty(serverInstance)) return false;
                Server server = getServer(serverInstance, userName, password);
                if (server == null) return false;
                return (server.ConnectionContext.FixedServerRoles & role) != 0;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Vrací textový popis instance SQLServeru.
        /// </summary>
        /// <param name="serverInstance">Instance SQLServeru.</param>
        /// <returns>Textový popis instance.</returns>
        public static string getServerInfo(string serverInstance)
        {
            string retVal = "";
            try
            {
                Server server = new Server(serverInstance);

                retVal += "Name: " + server.Name + "\t";
                retVal += "Version: " + server.Version.ToString() + "\t";
                retVal += "Product: " + server.Product + "\t";
                retVal += "OS Version: " + server.OSVersion + "\t";
                retVal += "Physical memory: " + server.PhysicalMemory.ToString() + "\t";
                retVal += "Root directory: " + server.RootDirectory + "\t";
                retVal += "Default file: " + server.DefaultFile + "\t";
                retVal += "Instance Name: " + server.InstanceName;
            }
            catch (Microsoft.SqlServer.Management.Common.ExecutionFailureException ex)
            {
                log.Info(string.Format("Cannot get detailed information for {0}.", serverInstance));
                log.Debug(ex);
            }
            catch (Exception exc)
            {
                log.Error(exc);
            }
            return retVal;
        }

        /// <summary>
        /// Vrací informaci o DB.
        /// </summary>
        /// <param name="serverName">Instance SQLServeru.</param>
        /// <param name="databaseName">Název DB.</param>
        /// <param name="userName">Uživatelské jméno SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <param name="password">Heslo SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <returns>Informace o DB.</returns>
        public static DbInformation getDbInformation(string serverName, string databaseName, string userName, string password)
        {
            try
            {
                Database db = getDatabase(serverName, databaseName, userName, password);
                return new DbInformation(db.Parent, db);
            }
            catch (Exception exc)
            {
                log.Debug(exc);
            }
            return null;
        }

        /// <summary>
        /// Vrací Server bez utentizace.
        /// </summary>
        /// <param name="serverName">Instance SQLServeru.</param>
        /// <returns>Servser.</returns>
        public static Server getServer(string serverName)
        {
            Server retVal = new Server(serverName);
            if (retVal.Information.State == SqlSmoState.Existing) return retVal;
            return null;
        }

        /// <summary>
        /// Vrací cestu k SQLServeru.
        /// </summary>
        /// <param name="serverName">Instance SQLServeru.</param>
        /// <returns>Cesta k SQLServeru.</returns>
        public static string getServerPath(string serverName)
        {
            Server serv = new Server(serverName);
            if (serv.Information.State == SqlSmoState.Existing) return serv.RootDirectory;
            return null;
        }

        /// <summary>
        /// Vrací běžnou SQLDatabase bez utentizace.
        /// </summary>
        /// <param name="serverName">Instance SQLServeru.</param>
        /// <param name="databaseName">Název DB.</param>
        /// <returns></returns>
        public static Database getDatabase(string serverName, string databaseName)
        {
            try
            {
                Server Server = new Server(serverName);
                if (Server == null) return null;

                Database db = Server.Databases[databaseName];
                return db;
            }
            catch (Exception exc)
            {
                log.Debug("Can't Get Database", exc);
            }
            return null;
        }

        /// <summary>
        /// Vrací zda je DB updatovatelná a zda jsou práva "C"=réad, "R"=čtení, "U"=aktualizace, "D"=mazání pro proceduru "E"spuštení.
        /// </summary>
        /// <param name="serverName">Instance SQLServeru.</param>
        /// <param name="databaseName">Název DB.</param>
        /// <param name="userName">Uživatelské jméno SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <param name="password">Heslo SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <returns></returns>
        public static bool DatabaseAllPermission(string serverName, string databaseName, string userName, string password)
        {
            Server Server = getServer(serverName, userName, password);
            Database db = Server.Databases[databaseName];

            if (db == null || !db.IsAccessible) return false;
            if (!db.IsUpdateable) return false;
            if (!db.IsMember("db_owner"))
            {
                if (!db.IsMember("db_datawriter")) return false;
                if (!db.IsMember("db_datareader")) return false;
                if (!db.IsMember("db_ddladmin")) return false;
            }
            return true;
        }

        /// <summary>
        /// Vrací běžnou SQLDatabase s utentizací.
        /// </summary>
        /// <param name="serverName">nstance SQLServeru.</param>
        /// <param name="databaseName">Název DB.</param>
        /// <param name="userName">Uživatelské jméno SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <param name="password">Heslo SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <returns></returns>
        public static Database getDatabase(string serverName, string databaseName, string userName, string password)
        {
            try
            {
                Server Server = getServer(serverName, userName, password);
                if (Server == null) return null;

                Database db = Server.Databases[databaseName];
                return db;
            }
            catch (Exception exc)
            {
                log.Debug("Can't Get Database", exc);
            }
            return null;
        }

        public static bool DatabeseExist(string serverName, string databaseName, string userName, string password)
        {
            return getDatabase(serverName, databaseName, userName, password) != null;
        }

        /// <summary>
        /// Vrací DB Server.
        /// </summary>
        /// <param name="serverName">Instance SQLServeru.</param>
        /// <param name="userName">Uživatelské jméno SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <param name="password">Heslo SQLServeru.<para>Pokud je null nebo Empty použije se Windows authentication.</para></param>
        /// <returns></returns>
        private static Server getServer(string serverName, string userName, string password)
        {
            ServerConnection srvConn;
            if (!string.IsNullOrEmpty(userName))
            {
                srvConn = new ServerConnection(serverName, userName, password);
            }
            else
            {
                srvConn = new ServerConnection(serverName);
            }

            return new Server(srvConn);
        }

        #region SpecificDBOperations
        /// <summary>
        /// Vrací zda v DB existuje procedura.
        /// </summary>
        /// <param name="db">DB</param>
        /// <param name="fullSpName">Plný název prodecedury ve formátu serverName.dbName.storedProcedureName.schema</param>
        /// <returns></returns>
        public static bool isStoredProcedurePresent(Microsoft.SqlServer.Management.Smo.Database db, string fullSpName)
        {
            try
            {
                int lastDot = fullSpName.LastIndexOf('.');
                if (lastDot == -1 || lastDot == 1)
                {
                    return false; //just cannot make sense of the name
                }
                int middleDot = fullSpName.LastIndexOf('.', lastDot - 1);
                if (middleDot == -1)
                {
                    return false; //just cannot make sense of the name
                }
                middleDot++;//shift;

                string spName = fullSpName.Substring(middleDot, lastDot - middleDot);//4 sloty databaze

                if (db.StoredProcedures[spName, "dbo"] != null)
                {
                    return true;
                }
                log.Info("Missing [dbo].[" + spName + "] in " + db.Parent.Name + "\\\\" + db.Name);
            }
            catch (Exception e)
            {
                log.Error(string.Format("Unhandled exception while testing SP in database: {0}", e.Message));
                log.Debug(e);
            }
            return false;
        }

        //--------------------------------------------------------

        public static string[] getTables(Database db)
        {
            if (db == null)
            {
                return null;
            }
            TableCollection tabs = db.Tables;
            string[] retVal = new string[tabs.Count];
            for (int i = 0; i < retVal.Length; i++)
            {
                retVal[i] = tabs[i].Name;
            }
            return retVal;
        }

        public static string[] getTables(string server, string DB, string userId, string password)
        {
            return getTables(SmoHelper.getDatabase(server, DB, userId, password));
        }
        //--------------------------------------------------------

        /// <summary>
        /// Zapne SQLServer pod daným názvem.
        /// </summary>
        /// <param name="Server">Název SQLServeru.</param>
        public static void StartServer(string Server)
        {
            string sqlStr = "N/A";
            try
            {
                // jen pro vypsání do logu.
                if (Server == null)
                {
                    return;
                }
                string[] parts = Server.Split('\\');
                string machine = parts.Length > 1 ? parts[0] : Environment.MachineName;
                sqlStr = parts.Length > 1 ? "MSSQL$" + parts[parts.Length - 1] : "MSSQLSERVER";
                ServiceController sCont = new ServiceController(sqlStr, machine);
                ServiceControllerStatus stat = sCont.Status;
                if (stat == ServiceControllerStatus.Running || stat == ServiceControllerStatus.StartPending)
                {
                    return;
                }

                sCont.Start();
            }
            catch (Exception ex)
            {
                log.Error("Can't start SQLServer:" + sqlStr, ex);
            }
        }

        /// <summary>
        /// Nastartuje danou službu.
        /// </summary>
        /// <param name="service">Název služby. Např MSSQL$UDP</param>
        /// <param name="Machine">Název stroje. Např. POV</param>
        /// <param name="timeout">Maximální čekání na nastartování v sec.</param>
        /// <returns>True pokud se podařilo instanci zastavit.</returns>
        public static bool RestartService(string service, string Machine, int timeout)
        {
            DateTime dno = DateTime.Now;

            ServiceController scontr = new ServiceController(service, Machine);
            var stat = scontr.Status;

            while (scontr.Status == ServiceControllerStatus.StartPending ||
                   scontr.Status == ServiceControllerStatus.StopPending ||
                   scontr.Status == ServiceControllerStatus.PausePending ||
                    scontr.Status == ServiceControllerStatus.ContinuePending)
            {
                TimeSpan delta = DateTime.Now - dno;
                if (delta.TotalSeconds > timeout)
                {
                    return false;
                }
                scontr.Refresh();
            }
            if (scontr.Status != ServiceControllerStatus.Stopped)
            {
                scontr.Stop();
            }
            scontr.Refresh();
            while (scontr.Status == ServiceControllerStatus.StopPending)
            {
                if ((DateTime.Now - dno).TotalSeconds > timeout)
                {
                    return false;
                }
                scontr.Refresh();
            }
            scontr.Start();
            return true;
        }
        #endregion
    }
}
