/*
 * Loads one model per name and draws track with them. Name is ordered like MyMap's type codes,
 * which index it, and load must run before any drawing looks up Pri.
 */
using System.Collections.Generic;

class MyModel {
	public static string[] Name = new string[] { "Akichi", "Building", "Hatake", "House", "Azemichi", "Jisya", "Platform", "Ekisya", "Rail", "Train", "House3", "House2", "House1", "House5", "Cursor", "Sea" };
	public static Dictionary<string, MyPrimitive> Pri = new Dictionary<string, MyPrimitive>();

	public static void load() {
		foreach (string s in Name) {
			Pri[s] = new MyPrimitive(s);
		}
	}
	/// <summary>
	/// Each tile gets two rail strips. Diagonals are stretched 1.42 to match their 141.42 length,
	/// and an a + 1 of 16 from a junction still falls into the first case.
	/// </summary>
	public static void drawRail(int x, int y, int a) {
		if (a % 4 == 0) {
			Pri["Rail"].draw(x, y, 0, a * 22.5f, 1, 0, -11);
			Pri["Rail"].draw(x, y, 0, a * 22.5f, 1, 0, 11);
		} else if (a % 2 == 0) {
			Pri["Rail"].draw(x, y, 0, a * 22.5f, 1.42f, 0, -11);
			Pri["Rail"].draw(x, y, 0, a * 22.5f, 1.42f, 0, 11);
		} else if (a % 4 == 1) {
			Pri["Rail"].draw(x, y, 0, a * 22.5f + 3.9f, 1.25f, 8, 12);
			Pri["Rail"].draw(x, y, 0, a * 22.5f + 4f, 1.1f, 11, 33);
		} else {
			Pri["Rail"].draw(x, y, 0, a * 22.5f - 3.9f, 1.25f, -8, 12);
			Pri["Rail"].draw(x, y, 0, a * 22.5f - 4f, 1.1f, -11, 33);
		}
	}
	public static void drawRail(int[] xyta) {
		if (xyta == null) return;
		for (int i = 0; i < xyta.Length; i += 4) {
			drawRail(xyta[i] * 100, xyta[i + 1] * 100, xyta[i + 3]);
		}
	}
}
