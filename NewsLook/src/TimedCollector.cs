using System;
using System.Windows.Forms;
using evveno.NewsLook.Worker;

namespace NewsLook
{
	/// <summary>
	/// Offers each collection set marked "Collect automatically" for collection every Interval minutes,
	/// starting after the initial delay. The timer runs on the thread that made it, so TimedStart can use the forms.
	/// </summary>
	internal class TimedCollector : IDisposable
	{
		public event TimedCollectionHandler TimedStart;
		private Timer timer;
		private DateTime started;

		public TimedCollector()
		{
			started = DateTime.Now;
			timer = new Timer();
			timer.Interval = 60 * 1000;
			timer.Tick += new EventHandler(timer_Tick);
			timer.Start();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Exceptions are logged here so that a failing tick does not reach the message loop.
			try
			{
				Tick(DateTime.Now);
			}
			catch (Exception exc)
			{
				Logger.Log("TimedCollector", exc, LoggerType.Exceptions);
			}
		}

		/// <summary>
		/// Offers the sets that are due at this time; a set the handler takes is marked collected
		/// </summary>
		internal void Tick(DateTime now)
		{
			// Nothing is offered until InitialDelay minutes after construction, or while no
			// handler is attached.
			if (TimedStart == null || now < started.AddMinutes(Bootstrap.NewsLookSystem().InitialDelay))
				return;
			foreach (CollectionSet cs in Bootstrap.NewsLookSystem().CollectionSets.Groups().Values)
			{
				// With Interval 30 and LastCollection 10:00, the set is due from 10:30, checked at
				// the next one-minute tick.
				if (cs.CollectTimed && now >= cs.LastCollection.AddMinutes(cs.Interval))
				{
					Logger.Log("TimedCollector offering " + cs.Name, LoggerType.EventCalled);
					if (TimedStart(true, cs))
					{
						cs.LastCollection = now;
						Bootstrap.NewsLookSystem().SaveCollectionSets();
					}
					// At most one set is offered per tick, whether or not the handler takes it.
					break;
				}
			}
		}

		public void Dispose()
		{
			if (timer != null)
			{
				timer.Stop();
				timer.Dispose();
				timer = null;
			}
		}
	}
}
