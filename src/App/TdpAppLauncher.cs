/*
 * Spawns a fresh App prefab on its first frame, then destroys itself so this happens once.
 */
using ClientFramework.App;
using UnityEngine;

namespace App
{
	class TdpAppLauncher : MonoBehaviour
	{
		void Update()
		{
			var appObject = Instantiate(PrefabCache.Instance.GetPrefab("App/App"));
			appObject.name = "App";

			Destroy(gameObject);
		}
	}
}
