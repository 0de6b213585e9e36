using System;
using System.Collections.Generic;
using Framework.Common;
using Framework.GameCore;
using Framework.GameCore.Data;

namespace GameVis.Tdp
{
	/// <summary>
	/// Queues the game events a simulation raises, in arrival order, until the visualization pops
	/// them. Other events on the messenger (entity and simulation notices) are dropped.
	/// </summary>
	public class GameEventListener : IDisposable
	{
		private IGameSimulation _simulation;
		private Queue<GameEventBase> _events = new Queue<GameEventBase>();

		public GameEventListener(IGameSimulation simulation)
		{
			this._simulation = simulation;
			this._simulation.eventMessenger.AddAnyEventListener(this.OnEvent);
		}

		public bool haveEvents
		{
			get { return this._events.Count > 0; }
		}

		public GameEventBase PopEvent()
		{
			return this._events.Dequeue();
		}

		private void OnEvent(IEvent e)
		{
			GameEventBase gameEvent = e as GameEventBase;
			if (gameEvent != null)
			{
				this._events.Enqueue(gameEvent);
			}
		}

		public void Dispose()
		{
			if (this._simulation == null)
			{
				return;
			}
			// The simulation may already have released its messenger.
			if (this._simulation.eventMessenger != null)
			{
				this._simulation.eventMessenger.RemoveAnyEventListener(this.OnEvent);
			}
			this._simulation = null;
			this._events.Clear();
		}
	}
}
