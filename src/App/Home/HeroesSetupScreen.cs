/*
 * Lets the user choose which owned heroes go into battle and in what order, then returns to the
 * home state. On enable it copies the user's lineup into local lists, sorts the other owned heroes
 * into an inventory list, and moves the camera to an inventory viewpoint. It also builds a card
 * per hero and a 3D unit view per battle hero. Dragging a card onto another swaps them in the
 * local lists and rebuilds every view. Back saves through the database mediator only when the
 * local lineup differs from the user's in count or order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using App.Users;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.UI.Screens;
using ClientFramework.UI.Windows;
using Framework.GameCore.Data;
using GameVis.Tdp;
using GameVis.Tdp.Entities.Views;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Entities;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace App.Home {
	public class HeroesSetupScreen : ScreenUIElement
	{
		private Button _backButton;
		private MapData _mapData;

		private RectTransform _battleHeroesContainer;
		private RectTransform _unusedHeroesContainer;
		
		/// <summary>
		/// Working copy of the lineup; the user's own list is replaced only after a successful
		/// save.
		/// </summary>
		private List<AppHero> _battleHeroes = new List<AppHero>();
		private List<AppHero> _unusedHeroes = new List<AppHero>();

		private List<AppHeroView> _battleHeroViews = new List<AppHeroView>();
		private List<AppHeroView> _unusedHeroViews = new List<AppHeroView>();
		/// <summary>
		/// One unit view per battle hero, in lineup order, rebuilt together with the cards.
		/// </summary>
		private List<UnitView> _heroUnitViews = new List<UnitView>();

		public HeroesSetupScreen() {
		}
		
		protected override bool Initialize() {
			if (!base.Initialize()) {
				return false;
			}

			_backButton = rectTransform.Find("BackButton").GetComponent<Button>();
			_backButton.onClick.AddListener(OnBackButtonClick);

			_battleHeroesContainer = rectTransform.Find("Heroes").GetComponent<RectTransform>();
			_unusedHeroesContainer = rectTransform.Find("Inventory").GetComponent<RectTransform>();

			return true;
		}

		protected override void OnEnable() {
			// Before Initialize has run the containers and button are unset, so there is nothing
			// to build yet.
			if (!isInitialized) {
				return;
			}

			var user = TdpApplication.instance.tdpAppUser;
			_mapData = TdpApplication.instance.maps[user.selectedMap];

			var cameraPoint = ClientApplication.instance.transform.Find("CameraPointInventory");
			var cameraTransform = ClientApplication.instance.cameraController.camera.transform;
			cameraTransform.position = cameraPoint.transform.position;
			cameraTransform.rotation = cameraPoint.transform.rotation;
			
			RefreshCards();
			RefreshCardViews();
		}

		protected override void OnDisable() {
			if (!isInitialized) {
				return;
			}

			ClearCardViews();

			_mapData = null;
		}

		public override void OnNativeBackButton() {
			OnBackButtonClick();
		}

		private void OnBackButtonClick() {
			// save hero
			bool heroesChanged = false;
			var user = TdpApplication.instance.tdpAppUser;
			// A different count is a change on its own and also guards the indexed loop below
			// against running past the user's list.
			if (_battleHeroes.Count != user.battleHeroes.Count) {
				heroesChanged = true;
			}

			if (!heroesChanged) {
				for (var i = 0; i < _battleHeroes.Count; i++) {
					// Compared position by position, so the same heroes in a new order also count
					// as a change.
					if (_battleHeroes[i] != user.battleHeroes[i]) {
						heroesChanged = true;
						break;
					}
				}
			}
			
			if (!heroesChanged) {
				// nothing changed, back to home screen
				TdpApplication.instance.stateMachine.SetState((int)AppState.Home);
				return;
			}
			
			// The user's lineup is updated once the save succeeds, and the home state is entered
			// even when saving fails.
			var waitWindow = ClientApplication.instance.ShowWaitWindow("Saving deck...", string.Empty);
			TdpApplication.instance.dbMediator.SaveBattleHeroes(_battleHeroes.Select(c => c.id).ToList(), success => {
				waitWindow.Dispose();
				if (!success) {
					Debug.LogWarning("Saving heroes failed");
				}
				else {
					// A copy, so later edits on this screen do not alter the saved lineup until
					// saved again.
					user.battleHeroes = new List<AppHero>(_battleHeroes);
				}
				TdpApplication.instance.stateMachine.SetState((int)AppState.Home);
			});
		}

		private void ClearCardViews() {
			foreach (var cardView in _battleHeroViews) {
				cardView.Dispose();
			}
			_battleHeroViews.Clear();

			foreach (var heroView in _heroUnitViews) {
				heroView.Dispose();
			}
			_heroUnitViews.Clear();
			
			foreach (var cardView in _unusedHeroViews) {
				cardView.Dispose();
			}
			_unusedHeroViews.Clear();
		}

		private void RefreshCards() {
			var user = TdpApplication.instance.tdpAppUser;
			
			// Copied so swaps here leave the user's list untouched.
			_battleHeroes = user.battleHeroes.ToList();
			
			_unusedHeroes = new List<AppHero>();
			var keys = user.heroes.GetKeys();
			foreach (var key in keys) {
				// Any owned hero whose id matches a battle hero is kept out of the inventory list.
				var exists = _battleHeroes.FirstOrDefault(c => c.id == key) != null;
				if (exists) {
					continue;
				}
				_unusedHeroes.Add(user.heroes.GetItem(key));
			}
		}

		private void RefreshCardViews() {
			ClearCardViews();
			
			// Starts at 1, so the first battle hero stands at key point "P1_1" and the third at
			// "P1_3".
			var heroIndex = 1;
			foreach (var tempCard in _battleHeroes) {
				// Each listener captures its own hero rather than the shared loop variable.
				var card = tempCard;
				
				var cardView = AppHeroView.Create(card, _battleHeroesContainer);
				var cardViewButton = cardView.gameObject.GetComponent<Button>();
				cardViewButton.onClick.AddListener(() => {
					ShowHeroInfoWindow(card);
				});

				// Only battle cards get a drop slot, which is given the card's id.
				var dropSlot = cardView.gameObject.AddComponent<CardDropSlot>();
				dropSlot.Initialize(card.id);
				
				var draggableCard = cardView.heroView.gameObject.AddComponent<DraggableCard>();
				draggableCard.Initialize(card.id, OnCardDropped);
				
				_battleHeroViews.Add(cardView);

				var unitView = CreateUnitView(card.unitTemplate, _mapData.keyPoints["P1_" + heroIndex]);
				_heroUnitViews.Add(unitView);
				++heroIndex;
			}
			
			foreach (var tempCard in _unusedHeroes) {
				var card = tempCard;
				
				var cardView = AppHeroView.Create(card, _unusedHeroesContainer);
				var cardViewButton = cardView.gameObject.GetComponent<Button>();
				cardViewButton.onClick.AddListener(() => {
					ShowHeroInfoWindow(card);
				});
				
				var draggableCard = cardView.heroView.gameObject.AddComponent<DraggableCard>();
				draggableCard.Initialize(card.id, OnCardDropped);
				
				_unusedHeroViews.Add(cardView);
			}
		}

		private void OnCardDropped(string from, string to) {
			// swap cards
			Debug.Log("OnCardDropped " + from + " " + to);

			if (from == to) {
				return;
			}
			
			// The drop target is looked up only among battle heroes.
			var toCard = _battleHeroes.FirstOrDefault(c => c.id == to);
			
			var fromCard = _unusedHeroes.FirstOrDefault(c => c.id == from);
			// Inventory hero onto a battle hero: it takes the target's place and the target goes
			// to the end of the inventory. With battle [A,B,C] and inventory [D], dropping D on B
			// gives battle [A,D,C] and inventory [B].
			if (fromCard != null) {
				var toCardIndex = _battleHeroes.IndexOf(toCard);
				_battleHeroes.Remove(toCard);
				_unusedHeroes.Remove(fromCard);

				_battleHeroes.Insert(toCardIndex, fromCard);
				_unusedHeroes.Add(toCard);
			} else {
				// Both cards are in the lineup, so they trade places: dropping C on A turns
				// [A,B,C] into [C,B,A].
				fromCard = _battleHeroes.FirstOrDefault(c => c.id == from);

				var fromCardIndex = _battleHeroes.IndexOf(fromCard);
				var toCardIndex = _battleHeroes.IndexOf(toCard);
				_battleHeroes[fromCardIndex] = toCard;
				_battleHeroes[toCardIndex] = fromCard;
			}
			
			// Views are rebuilt from scratch so cards, drop slots and unit positions match the new
			// order.
			RefreshCardViews();
		}

		private UnitView CreateUnitView(UnitEntityTemplate unitTemplate, CellPoint pos) {
			var unitViewData = (UnitViewData)TdpApplication.instance.staticGameViewData.entities[unitTemplate.viewDataId];
			
			var entity = new GameObject("Hero View " + unitViewData.id);
			var view = entity.AddComponent<UnitView>();
			view.Initialize(unitTemplate, unitViewData, MagicNumbers.leftPlayerId);
			// The grid point is turned into a world position using the map's width and length.
			view.SetPos(VisUtils.PointToVector3(pos.x, pos.z, _mapData.width, _mapData.length));
			return view;
		}

		private void ShowHeroInfoWindow(AppHero appHero) {
			var heroInfoWindow = ModalWindow.Create<HeroInfoWindow>("App/UI/CardInfoWindow");
			// The window gets RefreshCardViews as a callback so it can have the cards rebuilt.
			heroInfoWindow.Initialize(appHero, RefreshCardViews);
		}
		
		public override void Dispose() {
			// Repeated calls do nothing after the first.
			if (isDisposed) {
				return;
			}

			ClearCardViews();
			
			_backButton.onClick.RemoveListener(OnBackButtonClick);
			_backButton = null;
			
			_battleHeroesContainer = null;
			_unusedHeroesContainer = null;

			_battleHeroes.Clear();
			_unusedHeroes.Clear();

			base.Dispose();
		}
	}
}
