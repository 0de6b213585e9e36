/*
 * Runs one two-player battle on a tick clock and reports it through eventMessenger. Calls come in
 * order: the constructor leaves state NotInit, Initialize builds the clock, board, entity manager,
 * players, AI controllers and three heroes per side, and Start switches to ProcessCommand, starts
 * the clock and raises BattleStartedGameEvent with a GetGameData snapshot. After that, Update is
 * called repeatedly: it sends a TimeSyncEvent about once a second, runs every tick the clock
 * reports as due, then executes queued commands. Each tick advances players, entities and AI, then
 * checks for defeat or timeout, and Finish completes the BattleResult and raises
 * BattleFinishedGameEvent.
 */
using System;
using System.Collections.Generic;
using Framework.Common;
using Framework.GameCore;
using Framework.GameCore.Data;
using Framework.GameCore.Data.Events;
using Framework.Photon.Data.Battle;
using Games.Tdp.Core;
using Games.Tdp.Data;
using Games.Tdp.Data.Commands;
using Games.Tdp.Data.Events;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Actions;
using Games.Tdp.Data.Static.Entities;
using Games.Tdp.Sim.AI;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Sim.Effects;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim
{
	public class GameSimulation : IDisposable, IHaveEvents, IGameSimulation
	{
		/// <summary>
		/// The simulation's own events, raised on eventMessenger beside the game events.
		/// </summary>
		public enum Event
		{
			Disposing = 8,
			EntityCreated = 101,
			EntityDisposing = 102,
		}

		/// <summary>
		/// Created in the constructor because each Player subscribes to it while being built during
		/// Initialize.
		/// </summary>
		public EventMessenger eventMessenger { get; private set; }

		public string battleId { get; private set; }
		public BattleRules rules { get; private set; }
		public BattleResultBase battleResult { get; private set; }
		public GameState state { get; private set; }
		public GameTime time { get; private set; }
		public Dictionary<int, Player> players { get; private set; }

		public StaticGameData staticGameData { get; private set; }
		public MapData mapData { get; private set; }
		public Board board { get; private set; }
		public EntityManager entityManager { get; private set; }

		public bool isDisposed { get; private set; }

		private DateTime _nextTimeSyncTime;
		private readonly List<AIPlayerController> _aiPlayerControllers = new List<AIPlayerController>();
		private readonly Queue<GameCommandBase> _gameCommands = new Queue<GameCommandBase>();

		public GameSimulation(string battleId, StaticGameData staticGameData, MapData mapData)
		{
			this.battleId = battleId;
			this.staticGameData = staticGameData;
			this.mapData = mapData;
			state = GameState.NotInit;
			eventMessenger = new EventMessenger();
		}

		/// <summary>
		/// Needs Initialize to have run, since it reads time, players and entityManager; players
		/// and entities contribute their own GetData output.
		/// </summary>
		public GameDataBase GetGameData()
		{
			var data = new GameData
			{
				state = state,
				tick = time.tick,
				rules = (BattleRules) rules.MakeClone(),
			};
			data.players = new Dictionary<int, PlayerData>();
			foreach (var kvp in players)
			{
				data.players.Add(kvp.Key, kvp.Value.GetData());
			}
			data.entities = new List<Data.Entities.EntityData>();
			foreach (var entity in entityManager.entities.Values)
			{
				data.entities.Add(entity.GetData());
			}
			return data;
		}

		public void Initialize(BattleDescriptionBase battleDescription)
		{
			if (battleDescription.players.Count != 2)
			{
				throw new Exception();
			}

			rules = (BattleRules)battleDescription.rules;
			time = new GameTime();
			board = new Board(mapData);
			entityManager = new EntityManager(this);
			
			// Ids go from leftPlayerId upward in the description dictionary's enumeration order;
			// CreateHeroEntities looks players up by leftPlayerId and rightPlayerId, so both ids
			// must come out of this loop.
			int playerId = MagicNumbers.leftPlayerId;
			players = new Dictionary<int, Player>();
			foreach (PlayerDescription playerDescription in battleDescription.players.Values)
			{
				// Built before its PlayerEntity because Player.playerEntity is only set by the
				// EntityCreated listener that the Player constructor registers.
				var player = new Player(playerId, playerDescription, this);
				players.Add(playerId, player);
				
				var playerEntity = new PlayerEntity(playerId, this);
				playerEntity.Initialize();
				
				if (playerDescription.type == PlayerType.AI)
				{
					var aiController = new AIPlayerController(player.id, this);
					_aiPlayerControllers.Add(aiController);
				}
				
				playerId++;
			}
	
			CreateHeroEntities(battleDescription);
		}

		private void CreateHeroEntities(BattleDescriptionBase battleDescription)
		{
			UnitEntityTemplate template;

			// Player 1
			int playerId = MagicNumbers.leftPlayerId;
			// The description dictionary is keyed by user id. Each side needs at least three hero
			// template ids, created in slot order on key points P1_1 to P1_3.
			var playerDescription = (PlayerDescription) battleDescription.players[players[playerId].userId];
					
			template = (UnitEntityTemplate) staticGameData.entityTemplates[playerDescription.heroes[0]];
			var heroEntity = new UnitEntity(template, mapData.keyPoints["P1_1"], playerId, this);
			// Player appends heroes from EntityCreated events and treats slot 0 of its list as the
			// hero whose loss is defeat, so the heroes[0] hero is created first.
			heroEntity.Initialize();
			
			//Test
			if (rules.mapId == "test01")
			{
				heroEntity.AddEffect(new EntityEffect(new EffectTemplate
				{
					actionCooldown = 600,
					startActionCooldown = 600,
					actionTemplate = new SpawnActionTemplate
					{
						entityTemplate = "Dragon_1",
						amount = 1,
					},
					applyLimit = 1,
				}, heroEntity));
			}

			template = (UnitEntityTemplate) staticGameData.entityTemplates[playerDescription.heroes[1]];
			heroEntity = new UnitEntity(template, mapData.keyPoints["P1_2"], playerId, this);
			heroEntity.Initialize();

			template = (UnitEntityTemplate) staticGameData.entityTemplates[playerDescription.heroes[2]];
			heroEntity = new UnitEntity(template, mapData.keyPoints["P1_3"], playerId, this);
			heroEntity.Initialize();


			// Player 2
			playerId = MagicNumbers.rightPlayerId;
			playerDescription = (PlayerDescription) battleDescription.players[players[playerId].userId];
					
			template = (UnitEntityTemplate) staticGameData.entityTemplates[playerDescription.heroes[0]];
			heroEntity = new UnitEntity(template, mapData.keyPoints["P2_1"], playerId, this);
			heroEntity.Initialize();
			
			//Test
			if (rules.mapId == "test01")
			{
				heroEntity.AddEffect(new EntityEffect(new EffectTemplate
				{
					actionCooldown = 600,
					startActionCooldown = 600,
					actionTemplate = new SpawnActionTemplate
					{
						entityTemplate = "Dragon_1",
						amount = 1,
					},
					applyLimit = 1,
				}, heroEntity));
			}
			
			template = (UnitEntityTemplate) staticGameData.entityTemplates[playerDescription.heroes[1]];
			heroEntity = new UnitEntity(template, mapData.keyPoints["P2_2"], playerId, this);
			heroEntity.Initialize();

			template = (UnitEntityTemplate) staticGameData.entityTemplates[playerDescription.heroes[2]];
			heroEntity = new UnitEntity(template, mapData.keyPoints["P2_3"], playerId, this);
			heroEntity.Initialize();
		}

		public void Start()
		{
			state = GameState.ProcessCommand;
			_nextTimeSyncTime = DateTime.Now.AddSeconds(1);
			time.Start();
			var gameEvent = new BattleStartedGameEvent
			{
				gameData = GetGameData(),
			};
			eventMessenger.Raise(gameEvent);
		}

		public void Update()
		{
			// The next sync is timed from now, not from the last sync, so at most one is sent per
			// Update even after a long stall.
			if (state == GameState.ProcessCommand && _nextTimeSyncTime <= DateTime.Now)
			{
				_nextTimeSyncTime = DateTime.Now.AddSeconds(1);
				var timeEvent = new TimeSyncEvent
				{
					tick = time.tick,
					state = state,
				};
				eventMessenger.Raise(timeEvent);
			}
			
			// GameTime schedules each tick from the previous scheduled time, so a late Update
			// catches up: with tickDuration d, an Update 3.5d after Start runs three ticks back to
			// back. The loop stops once a tick finishes the battle.
			while (state == GameState.ProcessCommand && time.Update())
			{
				ProcessTick();
			}
			// Commands run after the catch-up, at the latest tick. A surrender finishes the battle
			// and ends this loop; any remaining commands stay queued.
			while (state != GameState.Finished && state != GameState.Disposed && _gameCommands.Count > 0)
			{
				ProcessCommand(_gameCommands.Dequeue());
			}
		}

		/// <summary>
		/// The callback reports true as soon as the command is queued, before it runs, so mana or
		/// card errors surface later as exceptions from Update.
		/// </summary>
		public void AddGameCommand(GameCommandBase command, Action<bool> onCompleteCallback)
		{
			if (command.roomId != battleId)
			{
				throw new Exception(string.Format("{0} {1}", command.roomId, command));
			}
			
			_gameCommands.Enqueue(command);
			
			if (onCompleteCallback != null)
			{
				onCompleteCallback(true);
			}
		}

		private void ProcessTick()
		{
			if (state == GameState.Finished || state == GameState.Disposed)
			{
				return;
			}

			foreach (var player in players.Values)
			{
				player.ProcessTick();
			}
			entityManager.ProcessTick();
			foreach (var aiController in _aiPlayerControllers)
			{
				aiController.ProcessTick();
			}

			CheckForEndBattle();
		}

		private void CheckForEndBattle()
		{
			// Finish sets Finished and no tick runs after it, so an existing result here is
			// treated as an error.
			if (battleResult != null)
			{
				throw new Exception();
			}
			// The first player in dictionary order reported defeated loses and the opponent wins
			// by Domination; if both are defeated on one tick, only the first one checked counts.
			foreach (var player in players.Values)
			{
				if (player.CheckForDefeat())
				{
					battleResult = new BattleResult
					{
						winnerPlayerId = MagicNumbers.GetOpponentPlayerId(player.id),
						reason = BattleResult.EndReason.Domination,
					};
					Finish();
					return;
				}
			}

			if (time.tick >= MagicNumbers.battleMatchTicks)
			{
				if (!time.overtime)
				{
					// A side's score is how many enemy heroes are gone. With battleHeroesCount 3,
					// right having 1 hero left and left 2: left scores 2, right 1, left wins.
					var player1Score = MagicNumbers.battleHeroesCount - players[MagicNumbers.rightPlayerId].GetHeroesCount();
					var player2Score = MagicNumbers.battleHeroesCount - players[MagicNumbers.leftPlayerId].GetHeroesCount();
					if (player1Score != player2Score)
					{
						battleResult = new BattleResult
						{
							winnerPlayerId = player1Score > player2Score ? MagicNumbers.leftPlayerId : player1Score < player2Score ? MagicNumbers.rightPlayerId : 0,
							reason = BattleResult.EndReason.Domination,  
						};
						Finish();
					}
					else
					{
						// Equal scores start overtime. Any hero lost from battleMatchTicks on sets
						// that player's overtime death flag, so the first side to lose one is
						// defeated by the check above.
						time.overtime = true;
					}
				}
				else if (time.tick >= MagicNumbers.battleMatchTicks + MagicNumbers.overtimeTicks)
				{
					// When overtime runs out the scores decide by Timeout, and equal scores give
					// winnerPlayerId 0.
					var player1Score = MagicNumbers.battleHeroesCount - players[MagicNumbers.rightPlayerId].GetHeroesCount();
					var player2Score = MagicNumbers.battleHeroesCount - players[MagicNumbers.leftPlayerId].GetHeroesCount();
					
					battleResult = new BattleResult
					{
						winnerPlayerId = player1Score > player2Score ? MagicNumbers.leftPlayerId : player1Score < player2Score ? MagicNumbers.rightPlayerId : 0,
						reason = BattleResult.EndReason.Timeout,
					};
					Finish();
				}
			}
		}

		private void Finish()
		{
			if (battleResult == null)
			{
				throw new Exception();
			}

			// Set before the event is raised; it stops Update's tick and command loops and makes
			// Player ignore further entity events.
			state = GameState.Finished;
			var result = (BattleResult) battleResult;
			result.scores = new Dictionary<int, int>();
			result.scores.Add(MagicNumbers.leftPlayerId, MagicNumbers.battleHeroesCount - players[MagicNumbers.rightPlayerId].GetHeroesCount());
			result.scores.Add(MagicNumbers.rightPlayerId, MagicNumbers.battleHeroesCount - players[MagicNumbers.leftPlayerId].GetHeroesCount());
			result.userIds = new Dictionary<int, string>();
			result.userIds.Add(MagicNumbers.leftPlayerId, players[MagicNumbers.leftPlayerId].userId);
			result.userIds.Add(MagicNumbers.rightPlayerId, players[MagicNumbers.rightPlayerId].userId);
			result.heroStates = new Dictionary<int, List<bool>>();
			result.heroStates.Add(MagicNumbers.leftPlayerId, players[MagicNumbers.leftPlayerId].GetHeroStates());
			result.heroStates.Add(MagicNumbers.rightPlayerId, players[MagicNumbers.rightPlayerId].GetHeroStates());
			result.tick = time.tick;
			var battleFinishedEvent = new BattleFinishedGameEvent
			{
				battleResult = battleResult.MakeClone(),
			};
			eventMessenger.Raise(battleFinishedEvent);
		}

		private void ProcessCommand(GameCommandBase command)
		{
			// Type 2 plays a card: check and deduct the mana cost, rotate the card out of the
			// hand, then add the card's action from the player's entity.
			if (command.type == 2)
			{
				var useCardCommand = (UseCardGameCommand) command;

				var cardTemplate = staticGameData.cardTemplates[useCardCommand.cardTemplate];
				var player = players[command.playerId];
				if (player.mana < cardTemplate.manaCost)
				{
					throw new Exception(string.Format("Player {0} mana error. {1} {2} < {3} ({4}/{5})", player.id, useCardCommand.cardTemplate, player.mana, cardTemplate.manaCost, player.lastManaChargeTime, time.tick));
				}
				// SetMana restarts the mana charge timer when the value changes, so playing a card
				// delays the next mana point.
				player.SetMana(player.mana - cardTemplate.manaCost);
				player.UseCard(cardTemplate.id);

				ApplyAction(player.playerEntity, cardTemplate.actionTemplate, useCardCommand.pos);
			}
			else if (command.type == 1)
			{
				var playerId = MagicNumbers.GetOpponentPlayerId(command.playerId);
				battleResult = new BattleResult
				{
					winnerPlayerId = playerId,
					reason = BattleResult.EndReason.PlayerSurrended,
				};
				Finish();
			}
			else
			{
				throw new InvalidOperationException("Unknown command " + command.type);
			}
		}

		/// <summary>
		/// Only adds action objects to the entity; nothing takes effect inside this method.
		/// </summary>
		public void ApplyAction(Entity entity, ActionTemplate actionTemplate, CellPoint point)
		{
			switch (actionTemplate.type)
			{
				case EntityActionType.Spawn:
					{
						var spawnActionTemplate = (SpawnActionTemplate) actionTemplate;
						var entityTemplate = staticGameData.entityTemplates[spawnActionTemplate.entityTemplate];

						// A non-unit template spawns one entity at the point, whatever amount
						// says.
						if (entityTemplate.type != EntityType.Unit)
						{
							entity.AddAction(new SpawnAction(entity, entityTemplate, point));
						}
						else
						{
							// Units get amount separate places near the point, skipping cells the
							// board reports blocked, with one spawn action per place.
							var places = PathUtils.FindUnitPlaces(point, spawnActionTemplate.amount, board.IsCellBlocked);
							for (var i = 0; i < spawnActionTemplate.amount; i++)
							{
								entity.AddAction(new SpawnAction(entity, entityTemplate, places[i]));
							}
						}
					}
					break;
				case EntityActionType.Hit:
				{
					var hitTemplate = (HitActionTemplate) actionTemplate;
					if (hitTemplate.hitType != HitType.Splash)
					{
						throw new Exception();
					}
					entity.AddAction(new SplashHitAction(entity, point, hitTemplate.areaSize, hitTemplate.hitpoints, hitTemplate.duration));
					break;
				}
				case EntityActionType.HitSelf:
				{
					var hitSelfTemplate = (HitSelfActionTemplate) actionTemplate;
					entity.AddAction(new HitSelfAction(entity, hitSelfTemplate.hitpoints, hitSelfTemplate.duration));
					break;
				}
				case EntityActionType.HealAlly:
				{
					var healTemplate = (HealAllyActionTemplate) actionTemplate;
					entity.AddAction(new HealAllyAction(entity, point, healTemplate.areaSize, healTemplate.hitpoints, healTemplate.duration));
					break;
				}
				default:
					throw new Exception();
			}
		}

		public void Dispose()
		{
			if (isDisposed) return;
			isDisposed = true;

			// Disposing is raised while players, entities and the messenger still exist; state
			// Disposed then stops Update's loops.
			eventMessenger.Raise(new SimpleEvent((int)Event.Disposing));
			state = GameState.Disposed;
			
			_gameCommands.Clear();
			
			// Players go before the messenger because Player.Dispose removes its listeners from
			// it; the messenger is released last.
			foreach (var controller in _aiPlayerControllers)
			{
				controller.Dispose();
			}
			_aiPlayerControllers.Clear();

			if (players != null)
			{
				foreach (var player in players.Values)
				{
					player.Dispose();
				}
				players.Clear();
			}

			if (entityManager != null)
			{
				entityManager.Dispose();
				entityManager = null;
			}
			
			if (board != null)
			{
				board.Dispose();
				board = null;
			}

			if (time != null)
			{
				time.Dispose();
				time = null;
			}
			if (eventMessenger != null)
			{
				eventMessenger.Dispose();
				eventMessenger = null;
			}
			
			rules = null;
			staticGameData = null;
			mapData = null;
		}
	}
}
