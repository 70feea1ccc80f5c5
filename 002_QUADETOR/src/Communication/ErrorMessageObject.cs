/*
 * Wraps an error as a text message, an exception, or both, and exposes one message string for
 * display.
 */
using System;

namespace QUADETOR.Communication
{
    public class ErrorMessageObject
    {
        private String _message;
        private Exception _ex;

        public ErrorMessageObject(String msg)
            : this(msg, null)
        {
        }

        public ErrorMessageObject(String msg, Exception ex)
        {
            _message = msg;
            _ex = ex;
        }

        /// <summary>
        /// Prefers the stored text; when it is null, builds the text from the exception, and if
        /// that is also null the ex getter throws.
        /// </summary>
        public new String Message { 
            get {
                if (_message != null)
                    return _message;
                else
                    return ex.ToString() + ": " + ex.Message;
            }
        }

        public Exception ex {
            get {
                if (_ex == null)
                    throw new Exception("Uninitialized "+ this.GetType());
                else
                    return _ex;
            }
        }

    }
}
