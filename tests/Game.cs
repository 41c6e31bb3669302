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

	public Game() {
		MethodInfo main = typeof(ETrain).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
		new Thread(() => main.Invoke(null, null)).Start();
		while (TUGame.Game == null || !TUGame.Game.IsHandleCreated) {
			Thread.Sleep(50);
		}
		Form = (ETrain) TUGame.Game;
	}
	public void Dispose() {
		Run(() => Form.Close());
	}
	public static void Run(Action a) {
		Form.Invoke(a);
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
	/// <summary>Repaints with the view centred on cell (x, y), under the pointer.</summary>
	public static void Point(int x, int y) {
		Set("CenterX", x * 100f);
		Set("CenterY", y * 100f);
		Run(() => {
			TUMain.MouseX = Form.ClientSize.Width / 2;
			TUMain.MouseY = Form.ClientSize.Height / 2;
			Form.Refresh();
		});
	}
	public static void Click(int x, int y) {
		Point(x, y);
		Run(() => Form.wmMouseClickL(0, 0));
	}
}
