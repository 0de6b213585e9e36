using Games.Tdp.Data.Actions;
using GameVis.Tdp.Entities;

namespace GameVis.Tdp.Actions
{
	/// <summary>
	/// Walks the unit's view toward toPos from startTick; an interrupted move arrives as changed
	/// data with the cell actually reached, which becomes the new target. On completion the body
	/// takes the new cell.
	/// </summary>
	public class MoveAction : EntityAction
	{
		private bool _isMoving;

		protected override void OnStart()
		{
			this._isMoving = true;
			this.MoveView();
		}

		public override void UpdateActionData(ActionData data)
		{
			base.UpdateActionData(data);
			if (this._isMoving)
			{
				this.MoveView();
			}
		}

		private void MoveView()
		{
			UnitEntity unit = (UnitEntity)this.owner;
			UnityEngine.Vector3 target = unit.gameVisualization.PointToVector3(((MoveActionData)this.data).toPos);
			if (unit.movement != null)
			{
				unit.movement.MoveTo(target);
			}
			else
			{
				// A unit that cannot walk is only ever moved at once (an urgent move).
				((GameVis.Tdp.Entities.Views.UnitView)unit.view).SetPos(target);
			}
		}

		protected override void OnComplete()
		{
			UnitEntity unit = (UnitEntity)this.owner;
			if (unit.body != null)
			{
				unit.body.SetPos(((MoveActionData)this.data).toPos);
			}
		}
	}
}
