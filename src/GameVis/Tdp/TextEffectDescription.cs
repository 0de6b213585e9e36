/*
 * Plain data holder for a text effect: its id, tick, lifetime and shake settings.
 */
namespace GameVis.Tdp
{
	public class TextEffectDescription
	{
		public string effectId;
		public int tick;
		public float lifetime;
		public float shakePower;
		public float shakeTime;
	}
}
