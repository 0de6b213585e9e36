using System;
using System.Collections.Generic;

namespace Framework.Common
{
	/// <summary>
	/// States with an enter action, which takes the parameter given to SetState, and an exit
	/// action. SetState runs the current state's exit action, then the new state's enter action.
	/// </summary>
	public class StateMachine<TState>
	{
		private class State
		{
			public Action<object> onEnter;
			public Action onExit;
		}

		private readonly Dictionary<TState, State> _states = new Dictionary<TState, State>();
		private State _currentState;

		public void Add(TState state, Action<object> onEnter = null, Action onExit = null)
		{
			_states.Add(state, new State { onEnter = onEnter, onExit = onExit });
		}

		/// <summary>
		/// A state that is not added (e.g. after Clear, while the app is torn down) is only logged.
		/// </summary>
		public void SetState(TState state, object param = null)
		{
			State next;
			if (!_states.TryGetValue(state, out next))
			{
				DebugUtils.LogWarning("StateMachine: unknown state " + state);
				return;
			}

			var previous = _currentState;
			// The new state is current before its enter action runs, so that action may itself
			// change the state.
			_currentState = next;
			if (previous != null && previous.onExit != null)
				previous.onExit();
			if (next.onEnter != null)
				next.onEnter(param);
		}

		/// <summary>
		/// Removes every state; the current state's exit action runs only if exitCurrentState is set.
		/// </summary>
		public void Clear(bool exitCurrentState)
		{
			var current = _currentState;
			_currentState = null;
			_states.Clear();
			if (exitCurrentState && current != null && current.onExit != null)
				current.onExit();
		}
	}
}
