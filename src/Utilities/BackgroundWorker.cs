/*
 * Runs a callback once at once on Start and then every LoopIntervalSeconds on a
 * System.Timers.Timer, whose Elapsed callbacks arrive on thread pool threads. Setting the delegate
 * or the interval discards the current timer. If it was running, Start rebuilds the timer with the
 * new values, and that restart also calls the handler straight away.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	using System;

	using Timer = System.Timers.Timer;

	/// <summary/>
	public class BackgroundWorker
	{

		#region Delegates

		/// <summary/>
		public delegate void LogicHandler();

		#endregion

		#region Fields

		private LogicHandler logicHandlerDelegate;
		private int loopIntervalSeconds;

		#endregion

		#region Properties

		/// <summary/>
		protected Timer BackgroundTimer { get; private set; }

		/// <summary/>
		public string Name { get; set; }

		/// <summary/>
		public bool IsStarted { get { return BackgroundTimer != null && BackgroundTimer.Enabled; } }

		/// <summary/>
		public LogicHandler LogicHandlerDelegate
		{
			get
			{
				return logicHandlerDelegate;
			}
			set
			{
				bool wasBackgroundTimerStarted = false;
				if (BackgroundTimer != null)
				{
					wasBackgroundTimerStarted = IsStarted;
					BackgroundTimer.Stop();
					BackgroundTimer.Dispose();
					// Cleared so that Start builds a new timer with whatever interval is current,
					// instead of reusing the old one.
					BackgroundTimer = null;
				}
				
				logicHandlerDelegate = value;

				if (wasBackgroundTimerStarted)
				{
					this.Start();
				}
			}
		}

		/// <summary/>
		public int LoopIntervalSeconds
		{
			get
			{
				return loopIntervalSeconds;
			}
			set
			{
				bool wasBackgroundTimerStarted = false;
				if (BackgroundTimer != null)
				{
					wasBackgroundTimerStarted = IsStarted;
					BackgroundTimer.Stop();
					BackgroundTimer.Dispose();
					BackgroundTimer = null;
				}

				loopIntervalSeconds = value;

				if (wasBackgroundTimerStarted)
				{
					this.Start();
				}
			}
		}
		#endregion

		#region Constructors

		/// <summary/>
		public BackgroundWorker(string name, int loopIntervalSeconds, LogicHandler logicHandler)
		{
			if (logicHandler != null)
			{
				Name = name;
				// No timer exists yet, so both setters only store values here; nothing runs until
				// Start is called.
				this.LogicHandlerDelegate = logicHandler;
				this.LoopIntervalSeconds = loopIntervalSeconds;
			}
			else
			{
				throw new ArgumentNullException("logicHandler", string.Format("BackgroundWorker ({0}): logicHandler delegate must implement the logic to be performed on each monitor round trip.", name));
			}
		}

		#endregion

		#region Methods

		/// <summary/>
		public void Start()
		{
			try
			{
				// Create timer for our background worker if one not already present
				if (BackgroundTimer == null && LoopIntervalSeconds > 0)
				{
					// Seconds become milliseconds, so 5 gives 5000. The guard above means an
					// interval of zero or less creates no timer, and Start then runs the handler
					// just once.
					BackgroundTimer = new Timer { Interval = 1000 * LoopIntervalSeconds };
					BackgroundTimer.Elapsed += this.BackgroundTimerElapsed; // The "work" method
				}

				if (BackgroundTimer != null && !IsStarted)
				{
					BackgroundTimer.Start();
				}

				// The handler runs synchronously on the caller's thread before Start returns. If
				// it throws, the exception is logged and rethrown, but the timer started above
				// keeps running.
				this.CallLogicHandler();
			}
			catch (Exception ex)
			{
				Console.WriteLine("BackgroundWorker start failed!\r\n{0}", ex);
				throw;
			}
		}

		/// <summary/>
		public void Stop()
		{
			// The timer is kept rather than disposed, so a later Start restarts it with the same
			// interval.
			if (BackgroundTimer != null)
			{
				BackgroundTimer.Stop();
			}
		}

		private void BackgroundTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			this.CallLogicHandler();
		}

		private void CallLogicHandler()
		{
			if (LogicHandlerDelegate != null)
			{
				LogicHandlerDelegate();
			}
		}

		#endregion


	}
}
