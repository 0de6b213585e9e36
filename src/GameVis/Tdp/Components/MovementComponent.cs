using ClientFramework;
using GameVis.Tdp.Entities.Views;
using UnityEngine;

namespace GameVis.Tdp.Components
{
	/// <summary>
	/// Moves a unit's view toward its current target at the unit's speed, in cells (world units)
	/// per second. A flying unit's view is kept one unit above the board.
	/// </summary>
	public class MovementComponent : PumpBehaviour
	{
		private UnitView _view;
		private float _speed;
		private Vector3 _height;
		private Vector3 _target;
		private bool _hasTarget;

		public void Init(GameObject viewGO, float speed, bool isFlying)
		{
			if (!this.Initialize())
			{
				return;
			}
			this._view = viewGO.GetComponent<UnitView>();
			this._speed = speed;
			this._height = isFlying ? Vector3.up : Vector3.zero;
			this._view.SetPos(this._view.transform.position + this._height);
		}

		public void MoveTo(Vector3 boardPosition)
		{
			this._target = boardPosition + this._height;
			this._hasTarget = true;
		}

		protected override void Update()
		{
			if (!this._hasTarget || this._view == null)
			{
				return;
			}
			Vector3 delta = this._target - this._view.transform.position;
			float distance = delta.magnitude;
			float step = this._speed * Time.deltaTime;
			this._hasTarget = distance > step;
			this._view.SetPos(this._hasTarget ? this._view.transform.position + delta * (step / distance) : this._target);
		}
	}
}
