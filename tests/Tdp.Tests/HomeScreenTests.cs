/*
 * Drives the home screen of an app started to that screen by AppRunner.StartToHome, through host
 * commands such as click, drag and key. The tests then check three things: scene objects found by
 * path, the user's data on TdpApplication, and PlayerPrefs. Each test starts its own app and ends
 * by asserting that Player.errors is empty. Paths are built by joining the constants below with
 * child names. A '#' and an index picks one of several same-named siblings. The Engine collection
 * keeps these tests from running in parallel with the other tests in that collection.
 */
using System;
using System.Linq;
using App;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// The home screen's jobs, offline, through the program as the host starts it.
	/// </summary>
	[Collection("Engine")]
	public class HomeScreenTests
	{
		/// <summary>
		/// Reused from AppRunner, so these paths and the runner's own home-screen checks name the
		/// same object.
		/// </summary>
		private const string Home = AppRunner.HomeScreenPath;
		/// <summary>
		/// Setup screens are instantiated under Screens, so their paths end in "(Clone)".
		/// </summary>
		private const string Heroes = "App/Canvas/Screens/HeroesSetupScreen(Clone)";
		private const string Deck = "App/Canvas/Screens/CardDeckSetupScreen(Clone)";
		private const string Windows = "App/Canvas/ModalWindows";
		/// <summary>
		/// Built on Windows, so a change to the modal window root moves every window path with it.
		/// </summary>
		private const string InfoWindow = Windows + "/CardInfoWindow(Clone)";

		/// <summary>
		/// Reads the Image tint of the object at the path. If Find returns null, the GetComponent
		/// call throws rather than returning a default colour.
		/// </summary>
		private static Color Colour(string path)
		{
			return AppRunner.Find(path).GetComponent<Image>().color;
		}

		/// <summary>The value shown beside a parameter's name in the info window's first column.</summary>
		private static string Parameter(string name)
		{
			// Walks rows #0, #1 and so on until Find returns null, so rows must be numbered
			// without gaps. The first row whose Name matches wins. For rows "#0 Mana cost" and "#1
			// Hit range", asking for "Hit range" returns the text of #1/Value. A name that is not
			// found gives null.
			var row = InfoWindow + "/Params/1/ParamView(Clone)#";
			for (var i = 0; AppRunner.Find(row + i) != null; i++)
				if (AppRunner.Text(row + i + "/Name") == name)
					return AppRunner.Text(row + i + "/Value");
			return null;
		}

		[Fact]
		public void MapSelectSwitchesBoardAndCameraAndIsKeptForBattles()
		{
			// The camera transform and classic's Player1Observe point are read before any click,
			// so the final check compares against the map's own point.
			var app = AppRunner.StartToHome();
			var camera = app.cameraController.camera.transform;
			var point = app.maps["classic"].cameraPoints["Player1Observe"];

			AppRunner.Command("click " + Home + "/MapSelect/Maps/classic");
			camera.position = Vector3.zero;
			AppRunner.Command("click " + Home + "/MapSelect/Maps/classic");

			// The selected map and the unselected map show different tints.
			Assert.Equal(new Color(0.5f, 1, 0.5f, 0.5f), Colour(Home + "/MapSelect/Maps/classic"));
			Assert.Equal(new Color(1, 1, 1, 0.7f), Colour(Home + "/MapSelect/Maps/test01"));
			Assert.True(AppRunner.IsActive("App/Boards/classic"));
			Assert.False(AppRunner.IsActive("App/Boards/test01"));
			Assert.Equal(Vector3.zero, camera.position);
			Assert.Equal("classic", PlayerPrefs.GetString("SelectedMap", null));
			// The coordinator's test battle description must carry the selected map id, so the
			// choice reaches battles as well as the board.
			var coordinator = (TdpGameCoordinator)app.battleMediator.gameCoordinators["tdp"];
			Assert.Equal("classic", ((Games.Tdp.Data.BattleRules)coordinator.CreateTestBattleDescription().rules).mapId);

			AppRunner.Command("click " + Home + "/MapSelect/Maps/test01");
			AppRunner.Command("click " + Home + "/MapSelect/Maps/classic");
			// The point is rebuilt from its x, y and z into a Vector3 to compare with the camera.
			// Switching to test01 and back is what moves the camera to it.
			Assert.Equal(new Vector3(point.x, point.y, point.z), camera.position);
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void HeroesSetupDragsHeroesAndSavesThemOnLeaving()
		{
			var app = AppRunner.StartToHome();
			var user = app.tdpAppUser;
			// Single throws unless exactly one owned hero is outside the battle heroes, so the
			// user's starting data must leave one spare.
			var spare = user.heroes.GetKeys().Single(id => user.battleHeroes.All(h => h.id != id));
			var first = user.battleHeroes[0].id;
			var second = user.battleHeroes[1].id;

			AppRunner.Command("click " + Home + "/Cards/Heroes");
			// Slot #0 is dropped on slot #1. The spare from the inventory is then dropped on #0,
			// and #2 is dragged back to the inventory.
			AppRunner.Command("drag " + Heroes + "/Heroes/AppCard(Clone)#0/Card/HeroCard(Clone) " + Heroes + "/Heroes/AppCard(Clone)#1");
			AppRunner.Command("drag " + Heroes + "/Inventory/AppCard(Clone)/Card/HeroCard(Clone) " + Heroes + "/Heroes/AppCard(Clone)#0");
			AppRunner.Command("drag " + Heroes + "/Heroes/AppCard(Clone)#2/Card/HeroCard(Clone) " + Heroes + "/Inventory");
			// The battle heroes are still unchanged while the screen is open: the new order is
			// written only on leaving.
			Assert.Equal(first, user.battleHeroes[0].id);
			AppRunner.Command("click " + Heroes + "/BackButton");

			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(Home), 2));
			// Spare then first is what a swap of slots 0 and 1, followed by the spare replacing
			// slot 0, gives.
			Assert.Equal(new[] { spare, first }, user.battleHeroes.Take(2).Select(h => h.id));
			Assert.Equal(first, AppRunner.Find(Home + "/Cards/Heroes/AppCard(Clone)#1").GetComponent<App.Home.AppHeroView>().appHero.id);
			// No modal window may be left open after the drags and the return home.
			Assert.Equal(0, AppRunner.Find(Windows).transform.childCount);
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void DeckSetupReplacesTheDroppedOnCardAndSavesOnLeaving()
		{
			var app = AppRunner.StartToHome();
			var user = app.tdpAppUser;
			// Kept in the order of cards.GetKeys. The test expects the inventory's first card to
			// be the first of these.
			var unused = user.cards.GetKeys().Where(id => user.battleDeck.All(c => c.id != id)).ToList();

			AppRunner.Command("click " + Home + "/Cards/Deck");
			AppRunner.Command("drag " + Deck + "/Inventory/AppCard(Clone)#0/Card/Card(Clone) " + Deck + "/Deck/AppCard(Clone)#0");
			AppRunner.Command("click " + Deck + "/BackButton");

			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(Home), 2));
			// The dropped card replaced deck slot 0 and was saved when the screen was left.
			Assert.Equal(unused[0], user.battleDeck[0].id);
			Assert.Equal(unused[0], AppRunner.Find(Home + "/Cards/Deck/AppCard(Clone)#0").GetComponent<App.Home.AppCardView>().appCard.id);
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void CardInfoUpgradesWhatCanBePaidAndOffersNoUpgradeOtherwise()
		{
			var app = AppRunner.StartToHome();
			AppRunner.PutTroopCardsFirst(app);
			var card = app.tdpAppUser.battleDeck[0];
			var level = card.level;
			var required = card.template.cardLevels[level + 1].expRequired;
			card.expPoints = required + 3;
			var unpaid = app.tdpAppUser.battleDeck[1];
			// One point short of the cost, so this card can't be paid for.
			unpaid.expPoints = unpaid.template.cardLevels[unpaid.level + 1].expRequired - 1;

			AppRunner.Command("click " + Home + "/Cards/Deck");
			AppRunner.Command("click " + Deck + "/Deck/AppCard(Clone)#0");
			Assert.Equal("Mana cost", AppRunner.Text(InfoWindow + "/Params/1/ParamView(Clone)#0/Name"));
			var unit = (Games.Tdp.Data.Static.Entities.UnitEntityTemplate)app.staticGameData.entityTemplates[((Games.Tdp.Data.Static.Actions.SpawnActionTemplate)card.cardTemplate.actionTemplate).entityTemplate];
			Assert.Equal(unit.hitRange.ToString(), Parameter("Hit range"));
			AppRunner.Command("click " + InfoWindow + "/Info/Buttons/UpgradeButton");
			AppRunner.Command("click " + Windows + "/YesNoWindow(Clone)/YesButton");
			// The wait window closes when the upgrade request is done. The bool result is not
			// asserted here; the level check below fails instead.
			AppRunner.RunUntil(() => AppRunner.Find(Windows + "/WaitWindow(Clone)") == null, 2);

			Assert.Equal(level + 1, card.level);
			Assert.Equal(3, card.expPoints);
			// The label shows one more than the level field. After an upgrade from level L the
			// field is L + 1 and the label reads L + 2.
			Assert.Equal((level + 2).ToString(), AppRunner.Text(InfoWindow + "/Info/Image/AppCard(Clone)/Card/Card(Clone)/Level"));
			Assert.False(AppRunner.IsActive(InfoWindow + "/Info/Buttons/UpgradeButton"));

			AppRunner.Command("click " + InfoWindow + "/BackButton");
			AppRunner.Command("click " + Deck + "/Deck/AppCard(Clone)#1");
			Assert.False(AppRunner.IsActive(InfoWindow + "/Info/Buttons/UpgradeButton"));
			// The data call agrees with the hidden button: an unpaid upgrade returns false.
			Assert.False(unpaid.UpgradeCard());
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void HeroInfoUpgradesAndRecoversAHero()
		{
			var app = AppRunner.StartToHome();
			var hero = app.tdpAppUser.battleHeroes[0];
			var level = hero.level;
			hero.expPoints = hero.template.heroLevels[level + 1].expRequired;
			// Recovery ends five minutes after server time, stored in ticks. Recovering sets it to
			// 0 and hides the Recover button.
			hero.recoveryTime = new DateTime(app.dbMediator.serverTime).AddMinutes(5).Ticks;

			AppRunner.Command("click " + Home + "/Cards/Heroes");
			AppRunner.Command("click " + Heroes + "/Heroes/AppCard(Clone)#0");
			AppRunner.Command("click " + InfoWindow + "/Info/Buttons/RecoverButton");
			AppRunner.RunUntil(() => AppRunner.Find(Windows + "/WaitWindow(Clone)") == null, 2);
			Assert.Equal(0, hero.recoveryTime);
			Assert.False(AppRunner.IsActive(InfoWindow + "/Info/Buttons/RecoverButton"));

			AppRunner.Command("click " + InfoWindow + "/Info/Buttons/UpgradeButton");
			AppRunner.Command("click " + Windows + "/YesNoWindow(Clone)/YesButton");
			AppRunner.RunUntil(() => AppRunner.Find(Windows + "/WaitWindow(Clone)") == null, 2);

			Assert.Equal(level + 1, hero.level);
			Assert.Equal(0, hero.expPoints);
			// After the upgrade, the first parameter row shows the hero's hitpoints as its unit
			// template now has them.
			Assert.Equal("Hitpoints", AppRunner.Text(InfoWindow + "/Params/1/ParamView(Clone)#0/Name"));
			Assert.Equal(hero.unitTemplate.hitpoints.ToString(), AppRunner.Text(InfoWindow + "/Params/1/ParamView(Clone)#0/Value"));
			Assert.Equal(hero.unitTemplate.hitRange.ToString(), Parameter("Hit range"));
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void ChestsCountDownAndRefillWhenNoneAreLeft()
		{
			var app = AppRunner.StartToHome();
			// With no chests left, the home screen shows the time until the next charge instead of
			// chests.
			app.tdpAppUser.chestCount = 0;
			app.tdpAppUser.chestChargeTime = new DateTime(app.dbMediator.serverTime).AddMinutes(65.5).Ticks;
			Player.RunFrame();
			// 65.5 minutes is 1 h 5 min 30 s. The label shows hours and minutes, "1:05", and
			// leaves the seconds out.
			Assert.Equal("1:05", AppRunner.Text(Home + "/Chests/ChargeTime"));

			// A charge time 2.5 s away: after one frame the label matches VisUtils.FormatTime(2),
			// and both the charge button and the time label are shown.
			app.tdpAppUser.chestChargeTime = new DateTime(app.dbMediator.serverTime).AddSeconds(2.5).Ticks;
			Player.RunFrame();
			Assert.False(AppRunner.IsActive(Home + "/Chests/Chests"));
			Assert.Equal(GameVis.Tdp.VisUtils.FormatTime(2), AppRunner.Text(Home + "/Chests/ChargeTime"));
			Assert.True(AppRunner.IsActive(Home + "/Chests/ChargeButton"));

			// Once the charge time passes, the chests refill to 5 within the 4 seconds given. The
			// highest slot (4) shows a gold chest and slot 3 a silver one.
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(Home + "/Chests/Chests"), 4));
			Assert.Equal(5, app.tdpAppUser.chestCount);
			Assert.Equal("App/Images/GoldChest", AppRunner.Find(Home + "/Chests/Chests/4").GetComponent<Image>().sprite.name);
			Assert.Equal("App/Images/SilverChest", AppRunner.Find(Home + "/Chests/Chests/3").GetComponent<Image>().sprite.name);
			Assert.False(AppRunner.IsActive(Home + "/Chests/ChargeTime"));
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void OfflineChestsAreChargedOnTheHomeScreenAndInTheResultWindowOfAWin()
		{
			var app = AppRunner.StartToHome();
			app.tdpAppUser.chestCount = 0;
			app.tdpAppUser.chestChargeTime = new DateTime(app.dbMediator.serverTime).AddHours(1).Ticks;
			Player.RunFrame();
			// With an hour still to wait, the charge button fills the chests through a server
			// request shown by the wait window.
			AppRunner.Command("click " + Home + "/Chests/ChargeButton");
			Assert.True(AppRunner.RunUntil(() => AppRunner.Find(Windows + "/WaitWindow(Clone)") == null, 2));
			Assert.Equal(5, app.tdpAppUser.chestCount);
			Assert.Equal("App/Images/GoldChest", AppRunner.Find(Home + "/Chests/Chests/4").GetComponent<Image>().sprite.name);

			// A local battle won with no chests left: the result window charges and opens one.
			app.tdpAppUser.chestCount = 0;
			// Gold is read before the battle so the reward can be seen as a rise in gold.
			var gold = app.tdpAppUser.resources.GetValue(App.Data.ResourceId.Gold);
			AppRunner.WinALocalBattle(app);
			const string window = Windows + "/BattleResultWindow(Clone)";
			// After a win with no chests left, the result window offers its own charge button.
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(window + "/Chest/ChargeButton"), 3));
			AppRunner.Command("click " + window + "/Chest/ChargeButton");
			// Charging opens the chest in place. The charge button hides, and OK only shows up
			// after the rewards, within 8 seconds.
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(window + "/Chest"), 1));
			Assert.False(AppRunner.IsActive(window + "/Chest/ChargeButton"));
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(window + "/OkButton"), 8));
			Assert.True(AppRunner.Find(window + "/Rewards").transform.childCount > 0);
			Assert.True(app.tdpAppUser.resources.GetValue(App.Data.ResourceId.Gold) > gold);

			AppRunner.Command("click " + window + "/OkButton");
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(Home), 2));
			// Charging gave 5 chests and one of them was opened, which leaves 4. Slot 3 is shown
			// and the home charge button is hidden.
			Assert.Equal(4, app.tdpAppUser.chestCount);
			Assert.True(AppRunner.IsActive(Home + "/Chests/Chests/3"));
			Assert.False(AppRunner.IsActive(Home + "/Chests/ChargeButton"));
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void BackKeyAsksToExitAfterTheWindowTakesItAndYesQuits()
		{
			AppRunner.StartToHome();

			// The first Escape opens the exit confirmation. The second Escape is taken by that
			// window and closes it without quitting.
			AppRunner.Command("key Escape");
			Assert.Equal("Exit confirm", AppRunner.Text(Windows + "/YesNoWindow(Clone)/Caption"));
			AppRunner.Command("key Escape");
			Assert.Null(AppRunner.Find(Windows + "/YesNoWindow(Clone)"));
			Assert.False(Player.hasQuit);

			// A third Escape asks again, and only the Yes button quits.
			AppRunner.Command("key Escape");
			AppRunner.Command("click " + Windows + "/YesNoWindow(Clone)/YesButton");
			Assert.True(Player.hasQuit);
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void RestartKeyStartsTheAppAgainToTheHomeScreen()
		{
			var old = AppRunner.StartToHome();

			// Space disposes the old application at once. A new instance must then reach the home
			// screen.
			AppRunner.Command("key Space");
			Assert.True(old.isDisposed);
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(Home) && TdpApplication.instance != null && TdpApplication.instance != old, 5));
			// Exactly one "App" root is left, so the old instance's root was removed.
			Assert.Single(Player.roots, r => r.name == "App");
			Assert.Empty(Player.errors);
		}
	}
}
