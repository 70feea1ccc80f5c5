using System;

namespace QUADETOR.Types
{
	/// <summary>
	/// Receives the job result as an untyped object. The receiver has to cast it.
	/// </summary>
	public delegate void ReportJobFinishedDelegate(object result);

	public interface IAsyncTaskFinishedCallback
	{
		void taskFinishedCallback(object result);
		/// <summary>
		/// Lets the job hand its result delegate back to the callback's own context.
		/// </summary>
		void BeginInvoke(Delegate d, object param);
		bool finished { get; }
	}

	public interface IQuadetorAsyncResult
	{
		System.IAsyncResult asyncResult { get; }
		/// <summary>
		/// Lets a started job be cancelled through the wrapped IAsyncResult.
		/// </summary>
		void Cancel();
	}

	#region INTERFACES
	/// <summary>
	/// Access, kterým můžeme volat delegáta v dané komponentě (formu)
	/// </summary>
	public interface IInvocable
	{
		object Invoke(System.Delegate method, params object[] args);
	}
	#endregion
}
