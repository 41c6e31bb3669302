/*
 * Moves trains tile by tile over MyMap's track. Each train holds its cell, the distance left to
 * that tile's exit point and which end it runs toward. Each train is drawn as 12 cars 200 units
 * apart along the current tile's line.
 */
using System.Collections.Generic;
using jp.netgamers.free.tuogl;

class Train {
	public static List<Train> Obj = new List<Train>();
	public int X;
	public int Y;
	public float Position;
	public float Speed = 2f;
	public bool Reverse;

	public static bool deploy(int mx, int my) {
		if (!MyMap.isRail(mx, my)) {
			return false;
		}
		Train t = new Train();
		Obj.Add(t);
		t.X = mx;
		t.Y = my;
		return true;
	}
	public void draw() {
		for (int i = 0; i < 12; i++) {
			MyModel.Pri["Train"].draw(getX(i), getY(i), 4, getAngle());
		}
	}
	
	public static void drawAll() {
		foreach (Train t in Obj) {
			t.draw();
		}
	}
	/// <summary>
	/// On passing the exit, the train steps to the neighbour cell and runs forward only if that
	/// tile's reverse end points back to the cell just left.
	/// </summary>
	public void elapse() {
		Position -= Speed;
		if (Position < 0) {
			int a = MyMap.getAngle(X, Y);
			int nx = MyMap.getNextRailX(a, Reverse);
			int ny = MyMap.getNextRailY(a, Reverse);
			int an = MyMap.getAngle(X + nx, Y + ny);
			Reverse = (nx != -MyMap.getNextRailX(an, true)) || (ny != -MyMap.getNextRailY(an, true));
			Position += MyMap.getRailLength(an);
			X += nx;
			Y += ny;
		}
	}
	public static void elapseAll() {
		foreach (Train t in Obj) {
			t.elapse();
		}
	}
	public float getAngle() {
		return MyMap.getAngle(X, Y) * 22.5f;
	}
	public float getX(int idx) {
		return MyMap.getRailX(X, Y, Reverse, Position + idx * 200);
	}
	public float getY(int idx) {
		return MyMap.getRailY(X, Y, Reverse, Position + idx * 200);
	}
}
