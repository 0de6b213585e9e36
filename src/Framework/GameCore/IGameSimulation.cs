using System;
using Framework.Common;
using Framework.GameCore.Data;

namespace Framework.GameCore
{
	/// <summary>
	/// A battle as the client drives it: started once, updated every frame, fed with commands, and
	/// raising its game events on eventMessenger.
	/// </summary>
	public interface IGameSimulation : IHaveEvents, IDisposable
	{
		string battleId { get; }

		void Start();

		void Update();

		void AddGameCommand(GameCommandBase command, Action<bool> onCompleteCallback);
	}
}
