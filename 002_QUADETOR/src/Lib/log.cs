/*
 * Finds the log file path of a log4net logger by returning the File of the first rolling file
 * appender reached above that logger, or null if there is none or an error occurs.
 */
using System;
using System.IO;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.Appender;

namespace QUADETOR.Lib
{
    public static class log
    {
        public static string GetLogRollingFileName(ILog log)
        {
            try
            {
                if (log == null)
                    return null;

                Logger logerror = log.Logger as Logger;
                if (logerror == null)
                {
                    return null;
                }

                // The walk starts at the parent, so appenders attached to the logger itself are
                // not examined. It climbs up to the root and returns the first RollingFileAppender
                // it meets.
                for (Logger parent = logerror.Parent; parent != null; parent = parent.Parent)
                {
                    foreach (IAppender appender in parent.Appenders)
                    {
                        RollingFileAppender localFileAppender = appender as RollingFileAppender;
                        if (localFileAppender != null)
                            return localFileAppender.File; //log file name   
                    }
                }
            }
            catch (Exception eror)
            {
                log.Error("Error while GetLogFileName", eror);
                return null;
            }
            return null; //No File/Rolling File Appender found    
        }
    }
}
