/*
 * Derives the current simulation tick from wall-clock time since the last Synchronize and advances
 * a visual tick that trails it by visLagTicks. The visual tick moves at most one step per frame
 * and fires onTick once per step, so after a stall it catches up over several frames. Until
 * Synchronize runs, Update does nothing.
 */
using Framework.GameCore.Data;
using GameVis.Tdp.Entities.Views;
using System;
using UnityEngine;
using ClientFramework;
using Games.Tdp.Data;
namespace GameVis.Tdp
{
	public class GameTime : PumpBehaviour
	{
		public int tick
		{
			get;
			private set;
		}
		public int simTick
		{
			get;
			private set;
		}
		public bool isPaused
		{
			get;
			set;
		}
		public Action onTick;
		private DateTime _syncTime = DateTime.MinValue;
		private int _simSyncTick;
		public void Synchronize(int simTick, long timestamp, bool changeVisTick = false)
		{
			this._syncTime = DateTime.Now;
			this._simSyncTick = simTick;
			this.simTick = this._simSyncTick;
			if (changeVisTick)
			{
				this.tick = Math.Max(-1, simTick - MagicNumbers.visLagTicks);
			}
		}
		protected override void Update()
		{
			if (this.isPaused)
			{
				return;
			}
			this.RefreshTick();
		}
		private void RefreshTick()
		{
			if (this._syncTime == DateTime.MinValue)
			{
				return;
			}
			// For example, synced at tick 100 and then 0.5 s later at 20 ticks per second, this
			// gives 110.
			this.simTick = (int)Math.Floor((DateTime.Now - this._syncTime).TotalSeconds * MagicNumbers.ticksPerSecond) + this._simSyncTick;
			int targetTick = Math.Max(-1, this.simTick - MagicNumbers.visLagTicks);
			if (this.tick >= targetTick)
			{
				return;
			}
			this.tick++;
			if (this.onTick != null)
			{
				this.onTick();
			}
		}
		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			this.onTick = null;
			base.Dispose();
		}
	}
}
