/*
 * Holds one side's battle state: mana, card deck, hand, free-card queue, its player entity and its
 * heroes. The constructor draws five random cards and subscribes to the simulation's entity
 * created and disposing events, which fill playerEntity and the hero list. GameSimulation drives
 * it: ProcessTick regenerates mana, SetMana and UseCard carry out a played card, and the hero
 * queries feed the battle result.
 */
using System;
using Framework.Common;
using Framework.GameCore;
using System.Collections.Generic;
using System.Linq;
using Games.Tdp.Data;
using Games.Tdp.Data.Events;
using Games.Tdp.Data.Static;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim
{
	public class Player
	{
		public int id { get; private set; }
		public string userId { get; private set; }
		public string userName { get; private set; }
		public GameSimulation simulation { get; private set; }
		
		public List<CardTemplate> cardDeck { get; private set; }
		public List<CardTemplate> cardsInHand { get; private set; }
		public List<CardTemplate> freeCards { get; private set; }
		
		public int mana { get; private set; }
		/// <summary>
		/// Tick of the last mana gain or change; regeneration is counted from here.
		/// </summary>
		private int _lastManaChargeTime;
		
		public PlayerEntity playerEntity { get; private set; }
		/// <summary>
		/// Heroes in creation order. A lost hero's slot is set to null rather than removed, so slot
		/// 0 keeps meaning the first hero created.
		/// </summary>
		private readonly List<Entity> _playerHeroes = new List<Entity>();
		/// <summary>
		/// Set when a hero is lost at or after battleMatchTicks; CheckForDefeat then reports
		/// defeat.
		/// </summary>
		private bool _overtimeDeath;
		
		public bool isDisposed { get; private set; }

		public Player(int playerId, PlayerDescription playerDescription, GameSimulation simulation)
		{
			this.id = playerId;
			userId = playerDescription.userId;
			userName = playerDescription.userName;
			this.simulation = simulation;

			mana = 5;
			_lastManaChargeTime = 0;

			cardDeck = new List<CardTemplate>();
			freeCards = new List<CardTemplate>();
			foreach (var cardId in playerDescription.cardDeck)
			{
				var card = simulation.staticGameData.cardTemplates[cardId];
				cardDeck.Add(card);
				freeCards.Add(card);
			}

			cardsInHand = new List<CardTemplate>();
			// Each draw removes the card from freeCards, so every deck entry is drawn at most
			// once.
			for (var i = 0; i < 5; i++)
			{
				var card = freeCards.RandomListElement();
				freeCards.Remove(card);
				cardsInHand.Add(card);
			}

			simulation.eventMessenger.AddListener((int)GameSimulation.Event.EntityCreated, OnEntityEvent);
			simulation.eventMessenger.AddListener((int)GameSimulation.Event.EntityDisposing, OnEntityEvent);
		}

		public int lastManaChargeTime
		{
			get { return _lastManaChargeTime; }
		}

		public PlayerData GetData()
		{
			var data = new PlayerData();
			data.id = id;
			data.userId = userId;
			data.userName = userName;
			data.mana = mana;
			data.lastManaChargeTime = _lastManaChargeTime;
			data.cardDeck = new List<string>();
			foreach (var cardTemplate in cardDeck)
			{
				data.cardDeck.Add(cardTemplate.id);
			}
			data.cardsInHand = new List<string>();
			foreach (var cardTemplate in cardsInHand)
			{
				data.cardsInHand.Add(cardTemplate.id);
			}
			return data;
		}

		public bool CheckForDefeat()
		{
			// Losing the first hero is defeat even if others live; at least one hero must already
			// be recorded.
			if (_playerHeroes[0] == null || _playerHeroes[0].isDisposed)
			{
				return true;
			}

			if (_overtimeDeath)
			{
				return true;
			}
			
			return _playerHeroes.FirstOrDefault(e => e != null && !e.isDisposed) == null;
		}

		/// <summary>
		/// Counts live heroes, but gives 0 once the first hero is gone: slots [alive, null, alive]
		/// give 2, [null, alive, alive] give 0.
		/// </summary>
		public int GetHeroesCount()
		{
			if (_playerHeroes[0] == null || _playerHeroes[0].isDisposed)
			{
				return 0;
			}

			return _playerHeroes.Sum(e => e != null && !e.isDisposed ? 1 : 0);
		}

		public List<bool> GetHeroStates()
		{
			return _playerHeroes.Select(e => e != null && !e.isDisposed).ToList();
		}

		public void ProcessTick()
		{
			// The wait is manaChargeTicks before doubleManaTicks and 15 after. Example: last
			// charge at tick 100 with a 15-tick wait gives the next point at tick 115, if mana is
			// below maxMana.
			var nextChargeDelta = simulation.time.tick < MagicNumbers.doubleManaTicks ? MagicNumbers.manaChargeTicks : 15; 
			if (mana < MagicNumbers.maxMana && _lastManaChargeTime + nextChargeDelta <= simulation.time.tick)
			{
				mana++;
				_lastManaChargeTime = simulation.time.tick;
			}
		}

		public void SetMana(int newManaValue)
		{
			if (mana == newManaValue)
			{
				return;
			}
			mana = newManaValue;
			_lastManaChargeTime = simulation.time.tick;
		}

		public void UseCard(string cardTemplateId)
		{
			var cardIndex = -1;
			for (var i = 0; i < cardsInHand.Count; i++)
			{
				if (cardsInHand[i].id == cardTemplateId)
				{
					cardIndex = i;
					break;
				}
			}
			// Only a card in the first MagicNumbers.cardsInHand positions can be played; otherwise
			// this throws with the current hand.
			if (cardIndex < 0 || cardIndex >= MagicNumbers.cardsInHand)
			{
				throw new Exception(string.Format("player{0} UseCard {1} {2} {3}", id, cardIndex, cardTemplateId, string.Join(",", cardsInHand.Select(c => c.id).ToArray())));
			}

			// The last hand card fills the used slot, the first free card joins the hand's end,
			// and the used card goes to the back of freeCards. Example: hand [A,B,C,D,E], free
			// [F,G]; playing B gives hand [A,E,C,D,F], free [G,B]. The deck needs more than five
			// cards.
			var usedCard = cardsInHand[cardIndex];
			cardsInHand.RemoveAt(cardIndex);

			var lastCard = cardsInHand[cardsInHand.Count - 1];
			cardsInHand.Remove(lastCard);
			cardsInHand.Insert(cardIndex, lastCard);
			cardsInHand.Add(freeCards[0]);
			freeCards.RemoveAt(0);
			freeCards.Add(usedCard);
			
			// playerMana is already reduced, since ProcessCommand calls SetMana before UseCard.
			var cardEvent = new UseCardEvent
			{
				tick = simulation.time.tick,
				playerId = id,
				usedCard = usedCard.id,
				cardsInHand = cardsInHand.Select(c => c.id).ToList(),
				playerMana = mana,
			};
			simulation.eventMessenger.Raise(cardEvent);
		}

		private void OnEntityEvent(IEvent e)
		{
			if (simulation.state == GameState.Finished)
			{
				return;
			}

			if (e.eventType != (int)GameSimulation.Event.EntityCreated && e.eventType != (int)GameSimulation.Event.EntityDisposing)
			{
				return;
			}
			
			var entityEvent = (EntityEvent) e;
			if (entityEvent.entity.playerId != id)
			{
				return;
			}
			if (e.eventType == (int)GameSimulation.Event.EntityCreated)
			{
				if (entityEvent.entity.entityType == EntityType.Player)
				{
					playerEntity = (PlayerEntity) entityEvent.entity;
				}
				else if (entityEvent.entity.entityType == EntityType.Unit && ((UnitEntity) entityEvent.entity).template.unitType == UnitType.Hero)
				{
					_playerHeroes.Add(entityEvent.entity);
				}
			}
			else if (e.eventType == (int)GameSimulation.Event.EntityDisposing)
			{
				if (entityEvent.entity.entityType == EntityType.Player)
				{
					playerEntity = null;
				} 
				else if (entityEvent.entity.entityType == EntityType.Unit && ((UnitEntity) entityEvent.entity).template.unitType == UnitType.Hero)
				{
					// Nulling keeps the other slots' indices unchanged.
					_playerHeroes[_playerHeroes.IndexOf(entityEvent.entity)] = null;
					if (simulation.time.tick >= MagicNumbers.battleMatchTicks)
					{
						_overtimeDeath = true;
					}
				}
			}
		}
		
		
		public void Dispose()
		{
			if (isDisposed) return;
			isDisposed = true;

			if (simulation != null)
			{
				simulation.eventMessenger.RemoveListener((int)GameSimulation.Event.EntityCreated, OnEntityEvent);
				simulation.eventMessenger.RemoveListener((int)GameSimulation.Event.EntityDisposing, OnEntityEvent);
				simulation = null;
			}
			
			_playerHeroes.Clear();
			playerEntity = null;
		}
	}
}
