/*
 * Holds one outcome, made of a status, a time, a message and exception text, and formats it as a
 * short text block.
 */
using System;

namespace QUADETOR.Remoting.Structures
{
    public class Result
    {
        public enum State
        {
            Ok = 0,
            Error
        };

        #region Variables

        string message;
        DateTime time;
        State status;
        string excep;

        #endregion


        #region Accessors

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public State Status
        {
            get { return status; }
            set { status = value; }
        }

        public string Excep
        {
            get { return excep; }
            set { excep = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Maps the enum to display text; any other value cast to State gives an empty string.
        /// </summary>
        string GetEnumName(State nm)
        {
            if (nm == State.Ok)
                return "OK";

            if (nm == State.Error)
                return "Error";

            return "";
        }

        public Result()
        {
        }

        public Result(State result, DateTime time, string message, string exception)
        {
            this.message = message;
            this.time = time;
            this.status = result;
            this.excep = exception;
        }

        public override string ToString()
        {
            // Produces the time in the current culture's short date and time ("g"), a colon, the
            // status name, then Message and Excep on their own lines; a null Message or Excep
            // gives an empty line, since string concatenation treats null as empty.
            return Time.ToString("g") +": " + GetEnumName(Status) + Environment.NewLine + Message + Environment.NewLine + Excep;
        }
        #endregion
    }
}
