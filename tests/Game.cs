using System;
using System.Reflection;
using System.Threading;
using jp.netgamers.free.tugame;
using jp.netgamers.free.tuogl;
using Xunit;

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<Game> {
}

/// <summary>
/// The game, started once as ETrain.Main starts it, on a thread of its own; calls are made on that
/// thread as its host makes them, with the pointer at the centre of the window.
/// </summary>
public class Game : IDisposable {
	internal static ETrain Form;
	public static bool TitleAtStart;

	public Game() {
		MethodInfo main = typeof(ETrain).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
		new Thread(() => main.Invoke(null, null)).Start();
		while (TUGame.Game == null || !TUGame.Game.IsHandleCreated) {
			Thread.Sleep(50);
		}
		Form = (ETrain) TUGame.Game;
		Run(() => TitleAtStart = ((TU2DWindow) Get("WndTitle")).Enable);
	}
	public void Dispose() {
		Run(() => Form.Close());
	}
	public static void Run(Action a) {
		Form.Invoke(a);
	}
	public static object Call(string name) {
		return typeof(ETrain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
	}
	public static object Get(string name) {
		return typeof(ETrain).GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).GetValue(null);
	}
	public static void Set(string name, object value) {
		typeof(ETrain).GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).SetValue(null, value);
	}
	/// <summary>Chooses the button in ETrain's field name, as a click on it does.</summary>
	public static void Choose(string name) {
		Run(() => Form.choose(Get(name)));
	}
	/// <summary>Repaints with the pointer at (x, y) in screen units.</summary>
	public static void Pointer(float x, float y) {
		Run(() => {
			float unit = Form.ClientSize.Height / Form.getHeightf();
			TUMain.MouseX = (int) ((x + Form.getWidthf() / 2) * unit);
			TUMain.MouseY = (int) ((Form.getHeightf() / 2 - y) * unit);
			Form.Refresh();
		});
	}
	/// <summary>Repaints with the view centred on cell (x, y), under the pointer.</summary>
	public static void Point(int x, int y) {
		Set("CenterX", x * 100f);
		Set("CenterY", y * 100f);
		Pointer(0, 0);
	}
	public static void Click(int x, int y) {
		Point(x, y);
		Run(() => Form.wmMouseClickL(0, 0));
	}
}
