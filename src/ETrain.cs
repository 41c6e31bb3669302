/*
 * Runs a rail-building game on a retro game framework, with a title window, a command menu and a
 * row of function buttons over a grid map shown in perspective or orthographic 3D. All state is
 * static and shared by the callbacks. wmTimer advances the tick counter Count and the trains.
 * wmDraw lights the scene by time of day, turns the mouse into world coordinates and pans the
 * view, and the mouse and button callbacks act on those coordinates. Laying or removing line takes
 * a start click and an end click, and each end becomes the next start until back() cancels.
 */
using System;
using System.Windows.Forms;
using jp.netgamers.free.tugame;
using jp.netgamers.free.tuogl;

class ETrain : TURetroGame, ITUChoose {

	/// <summary>
	/// These are the values kept in Command; 0 means no command, as set by back().
	/// </summary>
	public static readonly int CMD_LINE_LAYING = 1;
	public static readonly int CMD_LINE_REMOVAL = 2;
	public static readonly int CMD_TRAIN_DEPLOY = 3;

	/// <summary>
	/// World point under the mouse, found by wmDraw in the previous frame; getCursorX/Y turn it
	/// into a map cell.
	/// </summary>
	static float WorldX;
	static float WorldY;
	/// <summary>
	/// View centre in world units, 100 per cell, so 1600 is cell 16; wmDraw passes CenterX / 100 to
	/// MyMap.draw.
	/// </summary>
	static float CenterX = 1600;
	static float CenterY = 1600;
	/// <summary>
	/// Starts the clock at 09:00 of the first day: 60*60*9 seconds times 60 ticks per second.
	/// </summary>
	static int Count = 60 * 60 * 9 * 60;
	/// <summary>
	/// Zoom factor, kept between 0.5 and 2 by onMouseWheel; it scales both the camera distance and
	/// how many cells are drawn.
	/// </summary>
	static float Mag = 1;
	/// <summary>
	/// MoveCenter asks the next wmDraw to re-pan after a zoom; MoveMouse records that a left drag
	/// panned the view, so the release is not taken as a click.
	/// </summary>
	static bool MoveCenter;
	static bool MoveMouse;
	/// <summary>
	/// StartX below 0 means no segment is pending; otherwise StartX/Y is its first cell and EndX/Y
	/// the cell under the cursor.
	/// </summary>
	static int StartX = -1;
	static int StartY;
	static int EndX;
	static int EndY;
	static bool Perspective = true;
	/// <summary>
	/// Route from MyMap.createRail, read in groups of four ints whose first two are a cell's x and
	/// y; a first value below -1 in the last group blocks laying.
	/// </summary>
	static int[] Plan;
	static int Speed;
	static bool Stop;
	static sbyte Angle = -96;//-96:通常 -80:鉄道模型
	/// <summary>
	/// Set while a rotate button is held, so wmDraw does not take the shifting unprojected mouse
	/// point for a drag.
	/// </summary>
	static bool bRotate;
	static int Command;

	static TU2DButton Btn0 = new TU2DButton(-58, 0, 11, 9, "戻る", "BACK");
	static TU2DButton Btn1 = new TU2DButton(-46, 0, 11, 9, "停止", "STOP");
	static TU2DButton Btn2 = new TU2DButton(-34, 0, 11, 9, "低速", "SPD. DN");
	static TU2DButton Btn3 = new TU2DButton(-22, 0, 11, 9, "高速", "SPD. UP");
	static TU2DButton Btn4 = new TU2DButton(-10, 0, 11, 9, "詳細", "REDUCT.");
	static TU2DButton Btn5 = new TU2DButton(  2, 0, 11, 9, "広域", "EXPANS.");
	static TU2DButton Btn6 = new TU2DButton( 14, 0, 11, 9, "切替", "SWITCH");
	static TU2DButton Btn7 = new TU2DButton( 26, 0, 11, 9, "左回", "ROTAT.L");
	static TU2DButton Btn8 = new TU2DButton( 38, 0, 11, 9, "右回", "ROTAT.R");
	static TU2DWindow WndTitle = new TU2DWindow(0, 0, 0, 0);
	static TU2DButton Btn10 = new TU2DButton(-10, 5, 20, 9, "線路敷設", "LINE LAYING");
	static TU2DButton Btn11 = new TU2DButton( 10, 5, 20, 9, "線路撤去", "LINE REMOVAL");
	static TU2DButton Btn12 = new TU2DButton(-10, -5, 20, 9, "列車配置", "TRAIN DEPLOY");
	static TU2DWindow WndMenu = new TU2DWindow(-40, 18, 45, 24);
	static TU2DButton Btn20 = new TU2DButton( 0,  2, 20, 9, "初めから", "NEW GAME");
	static TU2DButton Btn21 = new TU2DButton( 0, -8, 20, 9, "続きから", "CONTINUE");
	static TU2DWindow WndFunction = new TU2DWindow(0, -31, 0, 0);
	static TUDate DT = new TUDate(60);


	//コールバック

	//ウィンドウ作成時
	public override void wmCreated() {
		TUGame.Title = "E電に乗ろう";
		MyMap.init(2048, 2048);
		MyModel.load();
		Btn0.setParent(WndFunction);
		Btn1.setParent(WndFunction);
		Btn2.setParent(WndFunction);
		Btn3.setParent(WndFunction);
		Btn4.setParent(WndFunction);
		Btn5.setParent(WndFunction);
		Btn6.setParent(WndFunction);
		Btn7.setParent(WndFunction);
		Btn8.setParent(WndFunction);
		Btn10.setParent(WndMenu);
		Btn11.setParent(WndMenu);
		Btn12.setParent(WndMenu);
		Btn20.setParent(WndTitle);
		Btn21.setParent(WndTitle);
		WndTitle.add(new TU2DCharArray(-12, 24, "E電に乗ろう"));
		WndTitle.add(new TU2DCharArray(-28, 18, "TAKE THE E-TRAIN"));
		WndTitle.add(new TU2DCharArray(-30, -20, "(c)2016 K.Sample"));
		Btn0.Choose = this;
		Btn1.Choose = this;
		Btn2.Choose = this;
		Btn3.Choose = this;
		Btn4.Choose = this;
		Btn5.Choose = this;
		Btn6.Choose = this;
		Btn7.Choose = this;
		Btn8.Choose = this;
		Btn10.Choose = this;
		Btn11.Choose = this;
		Btn12.Choose = this;
		Btn20.Choose = this;
		Btn21.Choose = this;
		WndMenu.Margin = 1;
		WndMenu.BorderWidth = 1;
		WndMenu.Enable = false;
		DT.setFormat("yyyy/MM/dd HH:mm:ss.ff");
		// 60 timer calls per second match the 60 ticks per simulated second in Count, so Speed 0
		// runs in real time.
		setFrameRate(60);
	}

	//マウスの左ボタンが離されたとき
	public override void wmMouseClickL(float x, float y) {
		// A release that ends a drag only clears the flag, so panning never places rail or trains.
		if (MoveMouse) {
			MoveMouse = false;
		} else if (Command == 0) {
			//コマンド未入力
		} else if (Command == CMD_TRAIN_DEPLOY) {
			Train.deploy(getCursorX(), getCursorY());
		} else if (StartX < 0) {
			// EndX/Y start at the start cell too, so wmDraw builds a Plan once the cursor leaves
			// it.
			StartX = EndX = getCursorX();
			StartY = EndY = getCursorY();
		} else {
			if (Command == CMD_LINE_LAYING) {
				if (Plan == null) {
					return;
				}
				// A blocked route is ignored and the segment stays pending.
				if (Plan[Plan.Length -4] < -1) {
					return;
				}
				// setRail returns a group count n, and the end becomes the x and y of group n;
				// e.g. n = 3 reads Plan[8] and Plan[9].
				int n = MyMap.setRail(Plan);
				EndX = Plan[n * 4 - 4];
				EndY = Plan[n * 4 - 3];
			} else {
				// Walks every cell of the start-to-end rectangle inclusive; on a shared row or
				// column Sign gives 0, but the equality test breaks out at once.
				for (int j = StartY; ; j += Math.Sign(EndY - StartY)) {
					for (int i = StartX; ; i += Math.Sign(EndX - StartX)) {
						if (MyMap.getType(i, j) == MyMap.RAIL) {
							MyMap.set(i, j, MyMap.JISYA, 0);
						}
						if (i == EndX) {
							break;
						}
					}
					if (j == EndY) {
						break;
					}
				}
			}
			// The view follows the segment by its length in cells times 100, and the end becomes
			// the next start, so segments chain.
			CenterX += (EndX - StartX) * 100;
			CenterY += (EndY - StartY) * 100;
			StartX = EndX;
			StartY = EndY;
		}
	}

	//マウスの右ボタンが離されたとき
	public override void onMouseClickR(int x, int y) {
		back();
	}

	//マウスのホイールが回転したとき
	public override void onMouseWheel(int d) {
		// Each wheel step changes zoom by 0.25; e.g. 1.5 plus 3 steps is 2.25, clamped to 2.
		Mag += d / 4f;
		if (Mag < 0.5f) {
			Mag = 0.5f;
		}
		if (Mag > 2) {
			Mag = 2;
		}
		MoveCenter = true;
	}

	//タイマー by 60Hz
	public override void wmTimer() {
		// Rotation is read while the button is held, one step per tick; at 256 steps per turn the
		// -96..-64 clamp keeps the camera between -135 and -90 degrees.
		if (Btn7.isDown()) {
			Angle++;
			bRotate = true;
		}
		if (Btn8.isDown()) {
			Angle--;
			bRotate = true;
		}
		if (Angle < -96) {
			Angle = -96;
		}
		if (Angle > -64) {
			Angle = -64;
		}
		if (Stop) {
			return;
		}
		// Each step of Speed up doubles the ticks per timer call; a negative Speed makes Pow
		// return below 1, which truncates to 0 and freezes time while the view still redraws.
		for (int n = (int) Math.Pow(2, Speed); n > 0; n--) {
			elapse();
		}
		Invalidate();
	}

	//描画
	public override void wmDraw() {
		GL1.Clear(GL0._DEPTH_BUFFER_BIT | GL0._COLOR_BUFFER_BIT);
		if (WndTitle.draw()) {
			return;
		}
		GL1.MatrixMode(GL0._PROJECTION);
		GL1.PushMatrix();
		GL1.LoadIdentity();
		// The projection pushed here is popped before the clock and windows are drawn, so they
		// keep the projection in force before wmDraw.
		float m = 0.0453f * Mag;
		if (Perspective) {
			GL1.Frustum(getWidthf(), getHeightf(), 270, 14000);
			GL1.Enable(GL0._LIGHTING);
			GL1.Enable(GL0._LIGHT0);
			GL1.Enable(GL0._COLOR_MATERIAL);
			GL1.EnableClientState(GL0._NORMAL_ARRAY);
			MyPrimitive.Normal = true;
		} else {
			GL1.Ortho(getWidthf() / m, getHeightf() / m, 0, 13000);
		}
		GL1.MatrixMode(GL0._MODELVIEW);
		GL1.LoadIdentity();
		// The camera circles the origin at radius 200/m and height 115.6/m, so a larger Mag brings
		// it closer; the map is moved under it by Translatef.
		GL1.LookAt((float) Math.Cos(Angle * Math.PI / 128) * 200 / m, (float) Math.Sin(Angle * Math.PI / 128) * 200 / m, 115.6f / m, 0, 0, 0, 0, 0, 1);
		if (Perspective) {
			float R = 0.5f;
			float G = 0.5f;
			float B = 0.5f;
			// Count ticks at 60 per simulated second, so one day is 24*60*60*60 ticks and d runs
			// 0..360 over a day; e.g. noon, 12*60*60*60 = 2592000 ticks, gives 2592000 / 14400 = 180.
			float d = Count % (24 * 60 * 60 * 60) / 14400f;
			// Before 06:00 (d < 90) red and green drop by 1 per 60 units, so at midnight they
			// clamp to 0 and blue remains; green fades from 16:00 (d > 240), red from 17:00 (d >
			// 255).
			if (d < 90) {
				R -= (90 - d) / 60;
				G -= (90 - d) / 60;
			}
			if (d > 255) {
				R -= (d - 255) / 60;
			}
			if (d > 240) {
				G -= (d - 240) / 60;
			}
			if (R < 0) {
				R = 0;
			}
			if (G < 0) {
				G = 0;
			}
			float[] a = { R, G, B, 1 };
			GL1.Lightfv(GL0._LIGHT0, GL0._AMBIENT, a);
			float S = 0;
			// Sun from 06:00 to 18:00: r runs 0..π, S = sin r peaks at 1 at noon, and w = 0 makes
			// the light directional; at other hours S = 0 turns diffuse off.
			if (d > 90 && d < 270) {
				double r = (d - 90) / 180 * Math.PI;
				S = (float) Math.Sin(r);
				float[] b = { (float) Math.Cos(r) * 2, -1, S * 2, 0 };
				GL1.Lightfv(GL0._LIGHT0, GL0._POSITION, b);
			}
			float[] c = { S * R, S * G, S * B, 1 };
			GL1.Lightfv(GL0._LIGHT0, GL0._DIFFUSE, c);
		}
		GL1.Enable(GL0._DEPTH_TEST);
		GL1.EnableClientState(GL0._COLOR_ARRAY);
		GL1.Translatef(-CenterX, -CenterY, 0);
		TUMain.UnProjectMouse(0);
		// The gap between last frame's point and the point now under the mouse shifts the centre,
		// so the grabbed point stays under the cursor; after a zoom this runs once.
		if ((TUMain.MouseL || MoveCenter) && !bRotate) {
			float x = WorldX - TUMain.MouseW[0];
			float y = WorldY - TUMain.MouseW[1];
			if (x != 0 || y != 0) {
				if (!MoveCenter) {
					MoveMouse = true;
				}
				CenterX += x;
				CenterY += y;
				GL1.Translatef(-x, -y, 0);
			}
			MoveCenter = false;
		} else {
			// Otherwise the current point becomes the anchor for the next drag.
			bRotate = false;
			WorldX = TUMain.MouseW[0];
			WorldY = TUMain.MouseW[1];
		}
		// The cell span 24 / Mag shrinks when zoomed in; e.g. Mag 2 gives 12.
		MyMap.draw((int) (CenterX / 100), (int) (CenterY / 100), (int) (24 / Mag));
		Train.drawAll();
		GL1.Disable(GL0._LIGHTING);
		GL1.Disable(GL0._COLOR_MATERIAL);
		GL1.DisableClientState(GL0._NORMAL_ARRAY);
		MyPrimitive.Normal = false;
		if (Command != 0) {
			MyModel.Pri["Cursor"].draw(getCursorX() * 100, getCursorY() * 100, 0, 0);
		}
		GL1.DisableClientState(GL0._COLOR_ARRAY);
		GL1.Disable(GL0._DEPTH_TEST);
		if (StartX >= 0) {
			if (Command == CMD_LINE_LAYING) {
				// The route is rebuilt only when the cursor changes cell, and a blocked route is
				// drawn in a different colour.
				if ((EndX != getCursorX()) || (EndY != getCursorY())) {
					EndX = getCursorX();
					EndY = getCursorY();
					Plan = MyMap.createRail(StartX, StartY, EndX, EndY);
				}
				if (Plan != null) {
					if (Plan[Plan.Length - 4] < -1) {
						GL1.Color4(0xffff0000);
					} else {
						GL1.Color4(0xffffff00);
					}
					MyModel.drawRail(Plan);
				}
			} else {
				EndX = getCursorX();
				EndY = getCursorY();
				// Previews the rectangle wmMouseClickL would clear, tinting rail cells apart from
				// the rest.
				for (int j = StartY; ; j += Math.Sign(EndY - StartY)) {
					for (int i = StartX; ; i += Math.Sign(EndX - StartX)) {
						if (MyMap.getType(i, j) == MyMap.RAIL) {
							GL1.Color4ABGR(0x550000ff);
						} else {
							GL1.Color4ABGR(0x2200ffff);
						}
						MyModel.Pri["Cursor"].draw(i * 100, j * 100, 0, 0);
						if (i == EndX) {
							break;
						}
					}
					if (j == EndY) {
						break;
					}
				}
			}
		}
		GL1.MatrixMode(GL0._PROJECTION);
		GL1.PopMatrix();
		GL1.MatrixMode(GL0._MODELVIEW);
		GL1.LoadIdentity();
		DT.set(Count);
		draw(DT.toString(), -63, 35);
		WndMenu.draw();
		WndFunction.draw();
	}

	//戻る
	public void back() {
		// A pending segment is cancelled first; only with none pending are the command cleared and
		// the menu toggled.
		if (StartX >= 0) {
			StartX = -1;
			Plan = null;
		} else {
			Command = 0;
			WndMenu.Enable = !WndMenu.Enable;
		}
	}

	//選択時
	public bool choose(object obj) {
		// Each button is tested in turn; zoom buttons reuse onMouseWheel, choosing a command
		// closes the menu, and true is returned for any object.
		if (obj == Btn0) {
			back();
		}
		if (obj == Btn1) {
			Stop = !Stop;
		}
		if (obj == Btn2) {
			Speed--;
		}
		if (obj == Btn3) {
			Speed++;
		}
		if (obj == Btn4) {
			onMouseWheel(1);
		}
		if (obj == Btn5) {
			onMouseWheel(-1);
		}
		if (obj == Btn6) {
			Perspective = !Perspective;
		}
		if (obj == Btn10) {
			Command = CMD_LINE_LAYING;
			WndMenu.Enable = false;
		}
		if (obj == Btn11) {
			Command = CMD_LINE_REMOVAL;
			WndMenu.Enable = false;
		}
		if (obj == Btn12) {
			Command = CMD_TRAIN_DEPLOY;
			WndMenu.Enable = false;
		}
		if (obj == Btn20) {
			WndTitle.Enable = false;
		}
		return true;
	}


	//処理

	static void elapse() {
		// One tick moves the clock and calls Train.elapseAll, so Speed scales both.
		Count++;
		Train.elapseAll();
	}

	static int getCursorX() {
		// For non-negative coordinates this rounds to the nearest cell; e.g. 149 gives 1 and 150
		// gives 2.
		return ((int) WorldX + 50) / 100;
	}

	static int getCursorY() {
		return ((int) WorldY + 50) / 100;
	}

	static void Main() {
		new ETrain();
	}
}
