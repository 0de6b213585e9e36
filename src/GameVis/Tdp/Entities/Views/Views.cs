/*
 * Builds the scene objects that stand for entities. UnitView takes its model from a per-prefab
 * object pool shared by all unit views, which keeps spare models inactive under one lazily created
 * ObjectPool scene object. It gives the model back to that pool on Dispose. Heroes also get a
 * separate castle object that follows the view's position. AreaView instantiates its area prefab
 * as a child, and EntityView is the empty base used when an entity needs a view with no model.
 */
using System.Collections.Generic;
using UnityEngine;
using ObjectPool = Framework.Common.ObjectPool<UnityEngine.GameObject>;
namespace GameVis.Tdp.Entities.Views
{
	public class AreaView : EntityView
	{
		private string _prefabId;
		private GameObject _prefabGO;
		/// <summary>
		/// Does nothing more if the framework initialization fails. The prefab copy gets a zeroed
		/// local transform, so it sits exactly on the view's position.
		/// </summary>
		public void Initialize(Games.Tdp.Data.Static.EntityViewData viewData, int playerId)
		{
			if (!this.Initialize())
			{
				return;
			}
			this._prefabId = viewData.prefab;
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ClientFramework.App.PrefabCache.Instance.GetPrefab("Game/Areas/" + this._prefabId));
			gameObject.name = "Prefab";
			gameObject.transform.SetParent(base.transform, false);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localRotation = Quaternion.identity;
		}
		public void SetPos(Vector3 pos)
		{
			base.transform.position = pos;
		}
		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			if (this._prefabGO != null)
			{
				UnityEngine.Object.Destroy(this._prefabGO);
				this._prefabGO = null;
			}
			base.Dispose();
		}
	}
	public class EntityView : ClientFramework.PumpBehaviour
	{
	}
	public class UnitView : EntityView
	{
		/// <summary>
		/// Static and keyed by prefab id, so every UnitView with the same prefab draws on the same
		/// pool.
		/// </summary>
		private static Dictionary<string, ObjectPool> viewsPools = new Dictionary<string, ObjectPool>();
		private static Transform _poolContainer;
		private string _prefabId;
		private GameObject _prefabGO;
		private GameObject _castleGO;
		/// <summary>
		/// Unity's null test is also true for a destroyed object, so the container is rebuilt after
		/// it is destroyed.
		/// </summary>
		private static Transform poolContainer
		{
			get
			{
				if (UnitView._poolContainer == null)
				{
					GameObject gameObject = new GameObject("ObjectPool");
					UnitView._poolContainer = gameObject.transform;
				}
				return UnitView._poolContainer;
			}
		}
		private static ObjectPool CreatePool(string prefab)
		{
			// Creation instantiates a fresh model under the pool container; release moves it back
			// there and deactivates it.
			return new ObjectPool(() => UnitView.Pool_CreateViewGO(prefab), UnitView.Pool_ReleaseViewGO);
		}
		private static GameObject Pool_CreateViewGO(string prefab)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ClientFramework.App.PrefabCache.Instance.GetPrefab("Game/Units/" + prefab));
			gameObject.name = "Prefab";
			gameObject.transform.SetParent(UnitView.poolContainer, false);
			return gameObject;
		}
		private static void Pool_ReleaseViewGO(GameObject viewGo)
		{
			viewGo.transform.SetParent(UnitView.poolContainer, false);
			viewGo.SetActive(false);
		}
		private GameObject TakeViewGO(string prefabId)
		{
			// A destroyed pool container took the pooled models with it, so the pools start again.
			if (UnitView._poolContainer == null)
			{
				UnitView.viewsPools.Clear();
			}
			if (!UnitView.viewsPools.ContainsKey(prefabId))
			{
				UnitView.viewsPools[prefabId] = UnitView.CreatePool(prefabId);
			}
			// Released models are inactive, so the one taken is switched on here.
			GameObject gameObject = UnitView.viewsPools[prefabId].Take();
			gameObject.SetActive(true);
			return gameObject;
		}
		private void ReleaseViewGO(string prefabId, GameObject go)
		{
			UnitView.viewsPools[prefabId].Release(go);
		}
		public void Initialize(Games.Tdp.Data.Static.Entities.UnitEntityTemplate unitTemplate, Games.Tdp.Data.Static.UnitViewData unitViewData, int playerId)
		{
			if (!this.Initialize())
			{
				return;
			}
			this._prefabId = unitViewData.prefab;
			this._prefabGO = this.TakeViewGO(this._prefabId);
			this._prefabGO.transform.SetParent(base.transform, false);
			this._prefabGO.transform.localPosition = Vector3.zero;
			this._prefabGO.transform.localScale = Vector3.one;
			this._prefabGO.transform.localRotation = Quaternion.identity;
			// The castle is a sibling of the view, not a child, so it keeps its own facing: -90
			// degrees for the left player and 90 otherwise. The view itself is turned 0 or 180
			// degrees. Buildings only turn the view, to -90 or 90.
			if (unitTemplate.unitType == Games.Tdp.Data.UnitType.Hero)
			{
				this._castleGO = UnityEngine.Object.Instantiate<GameObject>(ClientFramework.App.PrefabCache.Instance.GetPrefab("Game/Units/Castle"));
				this._castleGO.name = "Castle";
				this._castleGO.transform.SetParent(base.transform.parent, false);
				this._castleGO.transform.position = base.transform.position;
				this._castleGO.transform.localScale = Vector3.one;
				this._castleGO.transform.localRotation = Quaternion.Euler(0f, (playerId == Games.Tdp.Data.MagicNumbers.leftPlayerId) ? -90 : 90, 0f);
				base.transform.localRotation = Quaternion.Euler(0f, (playerId == Games.Tdp.Data.MagicNumbers.leftPlayerId) ? 0 : 180, 0f);
				return;
			}
			if (unitTemplate.unitType == Games.Tdp.Data.UnitType.Building)
			{
				base.transform.localRotation = Quaternion.Euler(0f, (playerId == Games.Tdp.Data.MagicNumbers.leftPlayerId) ? -90 : 90, 0f);
			}
		}
		/// <summary>
		/// The castle is not a child, so it has to be moved alongside by hand.
		/// </summary>
		public void SetPos(Vector3 pos)
		{
			base.transform.position = pos;
			if (this._castleGO != null)
			{
				this._castleGO.transform.position = pos;
			}
		}
		/// <summary>
		/// The model goes back to its pool for reuse, while the castle is destroyed outright.
		/// </summary>
		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			if (this._prefabGO != null)
			{
				this.ReleaseViewGO(this._prefabId, this._prefabGO);
				this._prefabGO = null;
			}
			if (this._castleGO != null)
			{
				UnityEngine.Object.Destroy(this._castleGO);
				this._castleGO = null;
			}
			base.Dispose();
		}
	}
}
