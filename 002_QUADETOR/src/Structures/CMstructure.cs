using System;
using DevExpress.Xpo;
using QUADETOR.Lib;
using QUADETOR.Communication;
using QUADETOR.Types;
using log4net;

namespace QUADETOR.Structures
{
    /// <summary>
    /// Аналог KMBstructure для структур командного модуля.
    /// Предназначен для инкапсуляции структур данных, 
    /// выполняющих разбор порций данных, полученных
    /// от командного модуля.
    /// </summary>
    [Serializable()]
    [NonPersistent()] // hides the class from the XPO only!
    abstract public class CMstructure : QuadetorStructure
    {
        #region Static Area

        /// <summary>
        /// log4Net
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(QuadetorStructure));
        /// <summary>
        /// Команда для получения структуры
        /// </summary>
        /// <returns></returns>
        public abstract byte GetCMD();
        /// <summary>
        /// Команда для установки структуры
        /// </summary>
        /// <returns></returns>
        public abstract byte SetCMD();
        /// <summary>
        /// Флаг, указывающий, что запрос требует ввода пин-кода
        /// </summary>
        /// <returns></returns>
        public abstract bool HasPin();

        #endregion

        #region Constructors

        /// <summary>
        /// Base for command-module structures. Each subclass supplies the command codes that read
        /// and write it and says whether a PIN is needed.
        /// </summary>
        public CMstructure() : base() { }
        public CMstructure(Session session) : base(session) { }
        public CMstructure(Session session, DevExpress.Xpo.Metadata.XPClassInfo cInfo)
            : base(session, cInfo) { }

        #endregion
    }
}
