// Stands in for the iTween animation asset: each tween jumps to its end state at once and calls its "oncomplete" method.
using System.Collections;
using UnityEngine;

public static class iTween
{
	public enum EaseType { easeInCubic, easeOutCubic }

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		target.transform.position = position;
	}

	public static void RotateTo(GameObject target, Vector3 rotation, float time)
	{
		target.transform.rotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
	}

	/// <summary>From-tweens, shakes and punches end where the object already is.</summary>
	public static void MoveFrom(GameObject target, Hashtable args)
	{
		Complete(target, args);
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Complete(target, args);
	}

	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
	}

	public static void Stop(GameObject target)
	{
	}

	/// <summary>Calls the "oncomplete" method by name on "oncompletetarget" (default: the tweened object) with "oncompleteparams".</summary>
	private static void Complete(GameObject target, Hashtable args)
	{
		if (args["oncomplete"] is string method)
			Player.SendMessage(args["oncompletetarget"] as GameObject ?? target, method, args["oncompleteparams"]);
	}
}
