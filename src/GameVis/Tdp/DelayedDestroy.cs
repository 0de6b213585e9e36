using UnityEngine;

namespace GameVis.Tdp
{
	/// <summary>
	/// Destroys its GameObject once time seconds have passed; used for text effects, markers and
	/// death splats.
	/// </summary>
	public class DelayedDestroy : MonoBehaviour
	{
		public float time;

		private void Update()
		{
			this.time -= Time.deltaTime;
			if (this.time <= 0)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}
}
