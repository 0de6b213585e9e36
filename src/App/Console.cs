namespace App
{
	using UnityEngine;

	/// <summary>
	/// The in-game console component of the App object; the Unity log goes to standard output here.
	/// </summary>
	public class Console : MonoBehaviour
	{
	}
}
