/*
 * Declares exception types for database I/O failures, malformed byte structures and replies that
 * do not fit their request; the last two keep the related ByteArray data alongside the message.
 */
using System;
using QUADETOR.Structures;

namespace QUADETOR.Communication
{
	public class DbIoException : System.Exception
	{
		public DbIoException(string message) : base(message) {
		}
	}
	
	
	public class InvalidStructureException : System.ApplicationException
	{
		private ByteArray structure;
		
		
		public InvalidStructureException(String message, System.Exception ex, ByteArray structure) : base(message, ex) {
			this.structure = structure;
		}
		
		
		public InvalidStructureException(String message, ByteArray structure) : base(message) {
			this.structure = structure;
		}	

		/// <summary>
		/// The shorter constructors chain to the three-argument one and fill the missing parts with
		/// null; this one also passes an empty message.
		/// </summary>
		public InvalidStructureException() : this("", null, null)
		{
		}
		
		
		public InvalidStructureException(String message) : this(message, null, null)
		{
		}
		
		
		public InvalidStructureException(String message, Exception ex) : this(message, ex, null)
		{
		}	
		
	}
	

	public class WrongReplyException : System.ApplicationException
	{
		private ByteArray request;
		private ByteArray answer;	
		
		public WrongReplyException(String message, ByteArray req, ByteArray ans) : base(message)
		{
			request = req;
			answer = ans;
		}

		/// <summary>
		/// Chains with a null message and null request and answer buffers.
		/// </summary>
		public WrongReplyException() : this(null, null, null)
		{
		}
		
		
		public WrongReplyException(String message) : this(message, null, null)
		{
		}
		
	}
	
}
