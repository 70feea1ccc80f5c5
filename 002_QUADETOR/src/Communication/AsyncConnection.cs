/*
 * Opens a device channel on a thread-pool thread and reports the outcome through the Connected or
 * ConnectionFail event. Connect queues asyncConnect, which gets the channel for a DeviceUrl,
 * copies its timeouts, starts an asynchronous open and waits until the open completes or Stop sets
 * Konec. The Connecting flag spans the attempt, and the result event is raised through the
 * IInvocable given to the constructor.
 */
using QUADETOR.Types;
using System;
using System.Threading;
using System.Windows.Forms;

namespace QUADETOR.Communication
{
	public class AsyncConnection
	{
		private delegate void ReportCallback();
		private QUADETOR.Types.IInvocable control;
		/// <summary>
		/// Set by Stop to end the wait on a pending open; asyncConnect clears it at the start of
		/// each attempt.
		/// </summary>
		public bool Konec;
		/// <summary>
		/// True from the start of asyncConnect until the channel lock is released; Connect ignores
		/// calls while it is set.
		/// </summary>
		public bool Connecting;
		private EventHandler<EventArgs> connectedHandler;
		private EventHandler<EventArgs> connectionFailHandler;
		public event EventHandler<EventArgs> Connected
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.connectedHandler = (EventHandler<EventArgs>)Delegate.Combine(this.connectedHandler, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.connectedHandler = (EventHandler<EventArgs>)Delegate.Remove(this.connectedHandler, value);
			}
		}
		public void OnConnected()
		{
			if (this.connectedHandler != null)
			{
				this.connectedHandler(this, new EventArgs());
			}
		}
		public event EventHandler<EventArgs> ConnectionFail
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.connectionFailHandler = (EventHandler<EventArgs>)Delegate.Combine(this.connectionFailHandler, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.connectionFailHandler = (EventHandler<EventArgs>)Delegate.Remove(this.connectionFailHandler, value);
			}
		}
		public void OnConnectionFail()
		{
			if (this.connectionFailHandler != null)
			{
				this.connectionFailHandler(this, new EventArgs());
			}
		}
		public AsyncConnection(QUADETOR.Types.IInvocable control)
		{
			this.control = control;
		}
		public void Stop()
		{
			this.Konec = true;
		}
		public void Connect(DeviceUrl deviceUrl)
		{
			if (this.Connecting)
			{
				return;
			}
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.asyncConnect), deviceUrl);
		}
		private void asyncConnect(object o)
		{
			DeviceUrl deviceUrl = o as DeviceUrl;
			bool opened = false;
			this.Konec = false;
			this.Connecting = true;
			AbstractChannel abstractChannel = CommunicationChannelFactory.GetAbstractChannel(deviceUrl);
			lock (abstractChannel)
			{
				abstractChannel.Timeout_Connection = deviceUrl.TimeOut_Connection;
				abstractChannel.Timeout_Byte = deviceUrl.TimeOut_Byte;
				IAsyncResult asyncResult;
				try
				{
					asyncResult = abstractChannel.openAsync();
					if (asyncResult != null)
					{
						// Ends when the open completes or Stop is called; in both cases isOpen
						// then decides the result, so a stopped attempt reports ConnectionFail
						// unless the channel is already open.
						while (!asyncResult.IsCompleted && !this.Konec)
						{
						}
					}
					opened = abstractChannel.isOpen;
				}
				catch
				{
					asyncResult = null;
					opened = false;
				}
			}
			this.Connecting = false;
			if (opened)
			{
				// Handlers are not called directly on the pool thread; the callback goes through
				// the IInvocable passed to the constructor.
				this.control.Invoke(new AsyncConnection.ReportCallback(this.OnConnected), new object[0]);
				return;
			}
			this.control.Invoke(new AsyncConnection.ReportCallback(this.OnConnectionFail), new object[0]);
		}
	}
}
