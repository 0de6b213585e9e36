using System;
using System.Collections.Generic;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.UI.Screens;
using ClientFramework.UI.Windows;
using ClientFramework.UI.Windows.Default;
using Framework.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// The client framework's behaviours on the engine stand-in: disposal, and screens and windows
	/// under a ClientApplication.
	/// </summary>
	[Collection("Engine")]
	public class ClientFrameworkSceneTests
	{
		/// <summary>
		/// This subclass exists to reach two protected members of PumpBehaviour: the keep flag and
		/// the mass disposer.
		/// </summary>
		private class TestPump : PumpBehaviour
		{
			public void Keep()
			{
				_dontDestroyOnDispose = true;
			}

			public void Add(IDisposable obj)
			{
				_massDisposer.AddObject(obj);
			}
		}

		private class CountingDisposable : IDisposable
		{
			public int count;

			public void Dispose()
			{
				count++;
			}
		}

		private class TestScreen : ScreenUIElement
		{
			public int backPresses;

			public override void OnNativeBackButton()
			{
				backPresses++;
			}
		}

		/// <summary>
		/// The app object as its prefab has it: a camera, a canvas and the application.
		/// </summary>
		private static ClientApplication CreateApplication()
		{
			Player.Reset();
			var app = new GameObject("App");
			var camera = new GameObject("Camera");
			camera.AddComponent<Camera>();
			camera.transform.SetParent(app.transform, false);
			var canvas = new GameObject("Canvas");
			canvas.AddComponent<Canvas>();
			canvas.AddComponent<CanvasScaler>();
			canvas.transform.SetParent(app.transform, false);
			// The application component is added only after the Camera and Canvas children exist
			// under App, as the prefab lays them out.
			return app.AddComponent<ClientApplication>();
		}

		[Fact]
		public void DisposeDestroysObjectUnlessKeptAndRunsOnce()
		{
			Player.Reset();
			var pump = new GameObject("Pump").AddComponent<TestPump>();
			var disposable = new CountingDisposable();
			pump.Add(disposable);
			var kept = new GameObject("Kept").AddComponent<TestPump>();
			kept.Keep();

			pump.Dispose();
			// The second Dispose must do nothing; the counter has to stay at 1.
			pump.Dispose();
			kept.Dispose();
			// Unity destroys objects at the end of a frame, so one frame runs before the objects
			// are checked.
			Player.RunFrame();

			// Unity overloads == so that a destroyed object equals null, while Assert.Null would
			// still see a live reference.
			Assert.True(pump.gameObject == null);
			Assert.Equal(1, disposable.count);
			Assert.True(kept.isDisposed);
			Assert.False(kept.gameObject == null);
		}

		[Fact]
		public void ScreenManagerShowsOneScreenAndRaisesChangeEvents()
		{
			CreateApplication();
			var home = ScreenUIElement.Create<TestScreen>("Test/Home");
			var setup = ScreenUIElement.Create<TestScreen>("Test/Setup");
			var events = new List<int>();
			Action<IEvent> listener = e => events.Add(e.eventType);
			ScreenManager.instance.eventMessenger.AddAnyEventListener(listener);

			ScreenManager.instance.GotoScreen(home);
			ScreenManager.instance.GotoScreen(setup);
			ScreenManager.instance.eventMessenger.RemoveAnyEventListener(listener);

			Assert.True(home.isInitialized);
			Assert.False(home.gameObject.activeSelf);
			Assert.True(setup.gameObject.activeSelf);
			Assert.Same(setup, ScreenManager.instance.currentScreen);
			// Each GotoScreen raises the same two events in the same order, so two calls give the
			// pair twice.
			Assert.Equal(new[] { 30001, 30002, 30001, 30002 }, events);
		}

		[Fact]
		public void BackButtonGoesToTopWindowBeforeScreen()
		{
			CreateApplication();
			var screen = ScreenUIElement.Create<TestScreen>("Test/Home");
			ScreenManager.instance.GotoScreen(screen);
			var log = new List<string>();
			// The YesNoWindow is created after the MessageWindow, so it is on top and takes the
			// first Escape, which runs its no-callback.
			MessageWindow.Create("Message", "Text", () => log.Add("ok"));
			YesNoWindow.Create("Question", "Text", () => log.Add("yes"), () => log.Add("no"));

			Player.KeyUp(KeyCode.Escape);
			Player.RunFrame();
			Assert.Equal(new[] { "no" }, log);
			Player.KeyUp(KeyCode.Escape);
			Player.RunFrame();
			Assert.Equal(new[] { "no", "ok" }, log);
			Assert.Equal(0, screen.backPresses);
			Assert.Null(ModalWindowsManager.instance.currentWindow);

			// With both windows closed, the third Escape is the first to reach the screen.
			Player.KeyUp(KeyCode.Escape);
			Player.RunFrame();
			Assert.Equal(1, screen.backPresses);
			Assert.Empty(Player.errors);
		}
	}
}
