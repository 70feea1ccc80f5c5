/*
 * Points XPO's default data layer at a store that keeps nothing, then swaps in a fresh default
 * session over it, so persistent objects can be created and changed without a database.
 */
using System;
using QUADETOR.Lib;
using QUADETOR.Structures.SMU;
using QUADETOR.Communication;
using DevExpress.Xpo;
using log4net;

namespace QUADETOR.Lib
{
    /// <summary>
    /// Contain function for the initialization of the default session in the XPO
    /// </summary>
    public class DbInitialization
    {
        /// <summary>
        /// Log4net Logger
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(typeof(DbInitialization));

        /// <summary>
        /// Store that persists nothing: schema updates report an existing schema, queries return
        /// null, and every modification reports one identity value of 0.
        /// </summary>
        public class NullDataStore : DevExpress.Xpo.DB.IDataStore
        {
            public DevExpress.Xpo.DB.UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DevExpress.Xpo.DB.DBTable[] tables)
            {
                return DevExpress.Xpo.DB.UpdateSchemaResult.SchemaExists;
            }

            public DevExpress.Xpo.DB.SelectedData SelectData(params DevExpress.Xpo.DB.SelectStatement[] selects)
            {
                return null;
            }

            public DevExpress.Xpo.DB.ModificationResult ModifyData(params DevExpress.Xpo.DB.ModificationStatement[] dmlStatements)
            {
                DevExpress.Xpo.DB.ParameterValue[] identities = new DevExpress.Xpo.DB.ParameterValue[1];
                identities[0] = new DevExpress.Xpo.DB.ParameterValue(0);
                return new DevExpress.Xpo.DB.ModificationResult(identities);
            }

            public DevExpress.Xpo.DB.AutoCreateOption AutoCreateOption
            {
                get { return DevExpress.Xpo.DB.AutoCreateOption.None; }
            }
        }

        /// <summary>
        /// Try to init a default DataStore and DataLayer for Xpo and set  them as default for Session and PersistentBase
        /// </summary>
        /// <returns>success</returns>
        public static bool DefaultSessionInit()
        {
            try
            {
                // The data layer is replaced before the old session is disposed and the new one
                // created, so the parameterless Session picks up this layer as its default.
                DevExpress.Xpo.XpoDefault.DataLayer = new SimpleDataLayer(new DbInitialization.NullDataStore());
                XpoDefault.Session.Dispose();
                XpoDefault.Session = new Session();
            }
            catch (Exception e)
            {
                // If disposing or creating the session throws, the data layer stays replaced; the
                // failure is only logged and reported as false.
                log.Error("Error while init default session", e);
                return false;
            }
            return true;
        }

    }
}
