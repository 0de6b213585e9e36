/*
 * Counts battle ticks against the wall clock. Start schedules the first tick one tickDuration
 * ahead; each Update that finds that time passed adds one tick and moves the schedule one
 * tickDuration further, so repeated calls catch up missed ticks. While paused, Update reports no
 * tick.
 */
using System;
using Games.Tdp.Data;

namespace Games.Tdp.Sim
{
	public class GameTime
	{
		public DateTime startTime { get; private set; }
		public int startTick { get; private set; }
		public int tick { get; private set; }
		public bool isPaused { get; private set; }
		public bool isDisposed { get; private set; }
		
		public bool overtime { get; set; }

		private DateTime _nextTickTime;

		public void Start()
		{
			startTime = DateTime.Now;
			_nextTickTime = startTime.AddSeconds(MagicNumbers.tickDuration);
		}

		public void SetPause(bool pause)
		{
			if (isPaused == pause)
			{
				return;
			}
			isPaused = pause;
			if (!isPaused)
			{
				// Ticks missed during a pause are dropped; ticking resumes from now.
				if (_nextTickTime < DateTime.Now)
				{
					_nextTickTime = DateTime.Now;
				}
			}
		}

		public bool Update()
		{
			if (isPaused)
			{
				return false;
			}
			if (_nextTickTime <= DateTime.Now)
			{
				tick++;
				_nextTickTime = _nextTickTime.AddSeconds(MagicNumbers.tickDuration);
				return true;
			}
			return false;
		}
		
		public void Dispose()
		{
			if (isDisposed) return;
			isDisposed = true;
		}
	}
}
