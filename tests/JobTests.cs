/*
 * Drives one shared running game through the Game fixture's helpers and checks what its buttons,
 * clicks, wheel and timer ticks do to ETrain's static fields, MyMap's cells and Train.Obj. Cells
 * are picked with Point and Click, which centre the view on a cell and put the pointer over it.
 */
using jp.netgamers.free.tugame;
using jp.netgamers.free.tuogl;
using Xunit;

/// <summary>One test a job of the game, through ETrain as its host drives it.</summary>
[Collection("Game")]
public class JobTests {
	/// <summary>
	/// xUnit builds this class anew for every test while the collection keeps one game, so the
	/// fields that tests change are reset before each one.
	/// </summary>
	public JobTests() {
		Game.Choose("Btn20");
		Game.Set("Stop", true);
		Game.Set("Speed", 0);
		Game.Set("Command", 0);
		Game.Set("StartX", -1);
		Game.Set("Plan", null);
		Game.Set("MoveMouse", false);
		TUMain.MouseL = false;
		((TU2DWindow) Game.Get("WndMenu")).Enable = false;
	}
	/// <summary>
	/// With the menu shut and no line started, as the constructor leaves them, the right-click
	/// opens the menu and the button is then chosen.
	/// </summary>
	void command(string button) {
		Game.Run(() => Game.Form.onMouseClickR(0, 0));
		Game.Choose(button);
	}
	/// <summary>
	/// Both reads and the tick run in one Invoke on the form's thread, so no timer tick or paint
	/// comes between them; the result is how far Count moved in that one tick.
	/// </summary>
	int count() {
		int c = 0;
		Game.Run(() => {
			c = (int) Game.Get("Count");
			Game.Form.wmTimer();
			c = (int) Game.Get("Count") - c;
		});
		return c;
	}

	[Fact]
	public void StartsOnTheTitleAndNewGameShowsTheMap() {
		Assert.Equal("E電に乗ろう", Game.Form.Text);
		Assert.True(Game.TitleAtStart);
		// The fixture read the title window before any test; by now the constructor has chosen
		// Btn20 and the window is off.
		Assert.False(((TU2DWindow) Game.Get("WndTitle")).Enable);
		// Point sets CenterX and CenterY to 1600 and the pointer to the window's centre, so the
		// cell under it is (16, 16).
		Game.Point(16, 16);
		Assert.Equal(16, Game.Call("getCursorX"));
		Assert.Equal(16, Game.Call("getCursorY"));
	}

	[Fact]
	public void StopStopsTimeAndTheSpeedsDoubleAndHalveIt() {
		// Stop is true and Speed 0 from the constructor, so a tick moves Count by nothing until
		// Btn1 is chosen.
		Assert.Equal(0, count());
		Game.Choose("Btn1");
		Assert.Equal(1, count());
		Game.Choose("Btn3");
		Assert.Equal(2, count());
		Game.Choose("Btn2");
		Game.Choose("Btn2");
		Assert.Equal(0, count());
	}

	[Fact]
	public void ZoomSwitchAndRotationStayInTheirRanges() {
		Game.Set("Mag", 1f);
		// Mag starts at 1, so Btn4 gives 1.25; eight Btn5 steps must stop at 0.5 and eight wheel
		// steps up must stop at 2.
		Game.Choose("Btn4");
		Assert.Equal(1.25f, Game.Get("Mag"));
		for (int i = 0; i < 8; i++) {
			Game.Choose("Btn5");
		}
		Assert.Equal(0.5f, Game.Get("Mag"));
		for (int i = 0; i < 8; i++) {
			Game.Run(() => Game.Form.onMouseWheel(1));
		}
		Assert.Equal(2f, Game.Get("Mag"));
		bool perspective = (bool) Game.Get("Perspective");
		Game.Choose("Btn6");
		Assert.Equal(!perspective, Game.Get("Perspective"));
		// Chosen a second time so that later tests keep the projection they had.
		Game.Choose("Btn6");
		// MouseL is static and shared with the game, so it is cleared after the loop; Angle is
		// unboxed as sbyte, so the field must be of that type.
		TUMain.MouseL = true;
		foreach (float x in new float[] { 26, 38 }) {
			Game.Pointer(x, -31);
			for (int i = 0; i < 40; i++) {
				Game.Run(() => Game.Form.wmTimer());
			}
			Assert.Equal(x == 26 ? -64 : -96, (sbyte) Game.Get("Angle"));
		}
		TUMain.MouseL = false;
	}

	[Fact]
	public void DraggingPansAndItsReleasePlacesNothing() {
		command("Btn10");
		Game.Point(40, 30);
		TUMain.MouseL = true;
		// Pointer only repaints, so the pan must come from drawing with MouseL held; CenterX was
		// 4000 from Point(40, 30).
		Game.Pointer(10, 5);
		TUMain.MouseL = false;
		Assert.NotEqual(4000f, Game.Get("CenterX"));
		// The click after the release must not start a line, so StartX keeps the -1 the
		// constructor set.
		Game.Run(() => Game.Form.wmMouseClickL(0, 0));
		Assert.Equal(-1, Game.Get("StartX"));
	}

	[Fact]
	public void BackAndRightClickToggleTheMenuAfterCancellingALine() {
		TU2DWindow menu = (TU2DWindow) Game.Get("WndMenu");
		Game.Choose("Btn0");
		Assert.True(menu.Enable);
		Game.Choose("Btn10");
		Assert.False(menu.Enable);
		Game.Click(40, 40);
		Assert.Equal(40, Game.Get("StartX"));
		// The first right-click only drops the started line; the second, with no line, opens the
		// menu.
		Game.Run(() => Game.Form.onMouseClickR(0, 0));
		Assert.Equal(-1, Game.Get("StartX"));
		Assert.False(menu.Enable);
		Game.Run(() => Game.Form.onMouseClickR(0, 0));
		Assert.True(menu.Enable);
		Assert.Equal(0, Game.Get("Command"));
	}

	[Fact]
	public void LayingLaysAYellowPlanAndNotARedOne() {
		command("Btn10");
		Game.Click(40, 20);
		Game.Click(45, 20);
		for (int x = 40; x <= 45; x++) {
			Assert.Equal(MyMap.RAIL, MyMap.getType(x, 20));
			Assert.Equal(0, MyMap.getAngle(x, 20));
		}
		int before = MyMap.getType(50, 15);
		Game.Run(() => Game.Form.onMouseClickR(0, 0));
		Game.Click(50, 13);
		Game.Click(50, 16);
		// The last group of the plan starts with -2, so (50, 15) is left as it was and the start
		// stays at (50, 13).
		Assert.Equal(-2, ((int[]) Game.Get("Plan"))[((int[]) Game.Get("Plan")).Length - 4]);
		Assert.Equal(before, MyMap.getType(50, 15));
		Assert.Equal(50, Game.Get("StartX"));
		Assert.Equal(13, Game.Get("StartY"));
		Game.Run(() => Game.Form.onMouseClickR(0, 0));
		Game.Click(40, 1);
		Game.Click(40, -3);
		Assert.Equal(MyMap.RAIL, MyMap.getType(40, 0));
		Assert.Equal(0, Game.Get("StartY"));
	}

	[Fact]
	public void RemovalTurnsTheRailCellsOfTheRectangleIntoJisya() {
		MyMap.set(60, 30, MyMap.RAIL, 0);
		MyMap.set(61, 31, MyMap.RAIL, 2);
		MyMap.set(62, 30, MyMap.HATAKE, 0);
		MyMap.set(63, 30, MyMap.RAIL, 0);
		command("Btn11");
		// The corners give the rectangle x 60..62, y 30..31: both rails in it become JISYA, the
		// HATAKE cell stays and the rail at x 63, outside it, stays.
		Game.Click(62, 31);
		Game.Click(60, 30);
		Assert.Equal(MyMap.JISYA, MyMap.getType(60, 30));
		Assert.Equal(MyMap.JISYA, MyMap.getType(61, 31));
		Assert.Equal(MyMap.HATAKE, MyMap.getType(62, 30));
		Assert.Equal(MyMap.RAIL, MyMap.getType(63, 30));
		MyMap.set(70, 0, MyMap.RAIL, 0);
		Game.Run(() => Game.Form.onMouseClickR(0, 0));
		Game.Click(70, 0);
		Game.Click(70, -3);
		Assert.Equal(MyMap.JISYA, MyMap.getType(70, 0));
	}

	[Fact]
	public void ATrainDeployedOnARailRunsAndNoneOnAField() {
		command("Btn12");
		int trains = Train.Obj.Count;
		// (100, 16) is left as the game's map has it and is expected to take the train.
		MyMap.set(100, 20, MyMap.HATAKE, 0);
		Game.Click(100, 20);
		Assert.Equal(trains, Train.Obj.Count);
		Game.Click(100, 16);
		Assert.Equal(trains + 1, Train.Obj.Count);
		Train t = Train.Obj[trains];
		// The two Btn1 choices and the 100 ticks between them run in one Invoke, so no timer tick
		// of the form adds to them.
		Game.Run(() => {
			Game.Form.choose(Game.Get("Btn1"));
			for (int i = 0; i < 100; i++) {
				Game.Form.wmTimer();
			}
			Game.Form.choose(Game.Get("Btn1"));
		});
		Assert.Equal(16, t.Y);
		Assert.Equal(102, t.X);
		MyMap.set(30, 0, MyMap.RAIL, 12);
		Game.Click(30, 0);
		Game.Run(() => Game.Call("elapse"));
		Assert.Equal(-1, Train.Obj[trains + 1].Y);
	}
}
