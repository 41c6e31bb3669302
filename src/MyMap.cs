/*
 * Keeps the tile map as two row-major grids, Data for type codes and Angle for 16-step directions
 * of 22.5° each, and handles placing, clearing, drawing and laying track on it. init must run
 * first, because it sizes both grids. Two-by-two objects occupy an anchor cell plus filler cells
 * typed -1 (right) and -2 (below). set writes those fillers, and del follows them back to the
 * anchor. createRail plans track as (x, y, type, angle) quads, which setRail adjusts for junctions
 * and set writes.
 */
using System;
using jp.netgamers.free.tugame;
using jp.netgamers.free.tuogl;

class MyMap {
	public static readonly sbyte AKICHI    = 0;
	public static readonly sbyte BUILDING  = 1;
	public static readonly sbyte HATAKE    = 2;
	public static readonly sbyte HOUSE     = 3;
	public static readonly sbyte AZEMICHI  = 4;
	public static readonly sbyte JISYA     = 5;
	public static readonly sbyte PLATFORM  = 6;
	public static readonly sbyte EKISYA    = 7;
	public static readonly sbyte RAIL      = 8;
	public static readonly sbyte TRAIN     = 9;
	public static readonly sbyte HOUSE3    = 10;
	public static readonly sbyte HOUSE2    = 11;
	public static readonly sbyte HOUSE1    = 12;
	public static readonly sbyte HOUSE5    = 13;
	public static readonly sbyte POINT     = 14;

	public static int Width, Height;
	public static sbyte[] Data, Angle;

	/// <summary>
	/// Plans track from cell (sx, sy) toward (ex, ey) on a doubled grid where cell centres are odd.
	/// It returns len + 2 quads, len being the larger of |dx| and |dy|. The x after the last
	/// planned cell is -1, or -2 when the plan stops on an existing track, platform, station or
	/// junction tile, so set stops there. E.g. (0,0) to (3,0) at angle 0 gives 20 ints, cells
	/// (1,0), (2,0), (3,0) and ret[16] = -1.
	/// </summary>
	public static int[] createRail(int sx, int sy, int ex, int ey) {
		int dx = ex - sx;
		int dy = ey - sy;
		int adx = Math.Abs(dx);
		int ady = Math.Abs(dy);
		int len = adx < ady ? ady : adx;
		int[] ret = new int[(len + 2) * 4];
		ret[len * 4 + 4] = -1;
		int a = TULib.getAngle16i(dx, dy);
		int t = getType(sx, sy);
		if (t == RAIL) {
			if (!isRail(sx + getNextRailX(a, false), sy + getNextRailY(a, false))) {
				a = getAngle(sx, sy);
			}
		}
		ret[0] = sx;
		ret[1] = sy;
		ret[2] = RAIL;
		ret[3] = a;
		if (t == PLATFORM) {
			a = ret[3] = getAngle(sx, sy);
			ret[2] = PLATFORM;
		}
		sx *= 2;
		sy *= 2;
		dx *= 2;
		dy *= 2;
		sx++;
		sy++;
		sx += Math.Sign(getRailDX(a));
		sy += Math.Sign(getRailDY(a));
		dx -= Math.Sign(getRailDX(a));
		dy -= Math.Sign(getRailDY(a));
		if ((a & 3) == 3) {
			ret[3] ^= 8;
		}
		for (int i = 1; i <= len; i++) {
			a = TULib.getAngle16i(dx, dy);
			// md folds opposite directions together. An even sx or sy means the point sits on a
			// cell edge and an odd one means a centre line, and a is nudged by steps according to
			// that parity.
			int an = (int)TULib.getAngle360(dx, dy) % 180;
			int md = a & 7;
			if ((sx & 1) == 0 && md == 4) {
				a += an > 90 ? 1 : -1;
			}
			if ((sy & 1) == 0 && md == 0) {
				a += an < 90 ? 1 : -1;
			}
			if ((sx & 1) == 1) {
				if (md < 3) {
					a += 3 - md;
				}
				if (md > 5) {
					a -= md - 5;
				}
			}
			if ((sy & 1) == 1) {
				if (md == 2 || md == 3) {
					a -= md - 1;
				}
				if (md == 5 || md == 6) {
					a += 7 - md;
				}
			}
			a &= 15;
			int dx1 = getRailDX(a);
			int dy1 = getRailDY(a);
			md = a & 7;
			if (md == 1 && (sy & 1) == 0 || md == 3 && (sx & 1) == 1 || md == 5 && (sx & 1) == 0 || md == 7 && (sy & 1) == 1) {
				a ^= 8;
			}
			ret[i * 4 + 0] = (int)((sx + dx1 / 2f) / 2f);
			ret[i * 4 + 1] = (int)((sy + dy1 / 2f) / 2f);
			ret[i * 4 + 2] = RAIL;
			ret[i * 4 + 3] = a;
			t = getType(ret[i * 4 + 0], ret[i * 4 + 1]);
			if (t == PLATFORM || t == EKISYA || t == POINT) {
				ret[i * 4 + 4] = -2;
				ret[len * 4 + 4] = -2;
				return ret;
			} else if (t == RAIL) {
				ret[i * 4 + 4] = -2;
				if (Math.Abs(diffAngle8(a, getAngle(ret[i * 4 + 0], ret[i * 4 + 1]))) > 1) {
					ret[len * 4 + 4] = -2;
				}
				return ret;
			}
			sx += dx1;
			sy += dy1;
			dx -= dx1;
			dy -= dy1;
		}
		return ret;
	}
	/// <summary>
	/// Folds a turn in -8..7 into -4..3 so that opposite directions compare equal; e.g. -7 becomes
	/// 1.
	/// </summary>
	public static int diffAngle8(int a) {
		if (a >= 4) a -= 8;
		if (a < -4) a += 8;
		return a;
	}
	public static int diffAngle8(int a, int b) {
		return diffAngle8(diffAngle16(a, b));
	}
	/// <summary>
	/// Shortest signed turn from a to b in -8..7; 0 and 15 give -1, 15 and 0 give 1.
	/// </summary>
	public static int diffAngle16(int a, int b) {
		int r = b - a;
		if (r >= 8) r -= 16;
		if (r < -8) r += 16;
		return r;
	}
	/// <summary>
	/// Draws the (2 size + 1)² cells around (cx, cy) at 100 world units each. Filler cells draw
	/// nothing, because the anchor's model is centred on its two-by-two block.
	/// </summary>
	public static void draw(int cx, int cy, int size) {
		for (int y = cy - size; y <= cy + size; y++) {
			for (int x = cx - size; x <= cx + size; x++) {
				int xf = x * 100;
				int yf = y * 100;
				if (!isRegion(x, y)) {
					MyModel.Pri["Sea"].draw(xf, yf, 0, 0);
					continue;
				}
				int a = getAngle(x, y);
				int t = getType(x, y);
				if (t < 0) {
				} else if (t == RAIL) {
					MyModel.Pri["Jisya"].draw(xf, yf, 0, 0);
					MyModel.drawRail(xf, yf, a);
				} else if (t == POINT) {
					MyModel.Pri["Jisya"].draw(xf, yf, 0, 0);
					MyModel.drawRail(xf, yf, a);
					MyModel.drawRail(xf, yf, a + 1);
				} else if (t == PLATFORM) {
					MyModel.Pri["Platform"].draw(xf, yf, 0, a * 22.5f);
					MyModel.drawRail(xf, yf, a);
				} else if (isTwice(t)) {
					MyModel.Pri[MyModel.Name[t]].draw(xf + 50, yf + 50, 0, a * 22.5f);
				} else MyModel.Pri[MyModel.Name[t]].draw(xf, yf, 0, a * 22.5f);
			}
		}
	}
	/// <summary>
	/// Gives the offset of the neighbouring cell entered on leaving a tile of angle a, with rev for
	/// the other end. Odd angles are not mirrored: a = 3 gives (0, 1) forward and (-1, -1)
	/// reversed, taking y from getNextRailY.
	/// </summary>
	public static int getNextRailX(int a, bool rev) {
		if (rev) {
			if (6 <= a && a <= 11) return 1;
			if (4 <= a && a <= 13) return 0;
			return -1;
		} else {
			if (5 <= a && a <= 10) return -1;
			if (3 <= a && a <= 12) return 0;
			return 1;
		}
	}
	public static int getNextRailY(int a, bool rev) {
		if (rev) {
			if (2 <= a && a <= 7) return -1;
			if (10 <= a) return 1;
			return 0;
		} else {
			if (1 <= a && a <= 6) return 1;
			if (9 <= a && a <= 14) return -1;
			return 0;
		}
	}
	/// <summary>
	/// Together with getRailDY, gives the vector a tile spans in half-cell units: angle 1 is (2,
	/// 1), 2 is (2, 2) and 4 is (0, 2).
	/// </summary>
	public static int getRailDX(int a) {
		if (a <= 2 || a >= 14) return 2;
		if (a == 3 || a == 13) return 1;
		if (a == 4 || a == 12) return 0;
		if (a == 5 || a == 11) return -1;
		return -2;
	}
	public static int getRailDX(int a, bool rev) {
		if (rev) {
			a ^= 8;
		}
		return getRailDX(a);
	}
	public static int getRailDY(int a) {
		if (a == 9 || a == 15) return -1;
		if (a == 0 || a == 8) return 0;
		if (a == 1 || a == 7) return 1;
		if (a <= 6) return 2;
		return -2;
	}
	public static int getRailDY(int a, bool rev) {
		if (rev) {
			a ^= 8;
		}
		return getRailDY(a);
	}
	public static int getAngle(int mx, int my) {
		if (!isRegion(mx, my)) return 0;
		return Angle[my * Width + mx];
	}
	/// <summary>
	/// Finds the junction angle for two directions one step apart when reversal is ignored. If the
	/// raw turn isn't ±1, the even angle is reversed first, then the lower one is returned; e.g. 0
	/// and 9 turn by -7, 0 becomes 8, and the result 8 is drawn with 9.
	/// </summary>
	public static int getPointAngle(int a, int b) {
		if (Math.Abs(diffAngle16(a, b)) != 1) {
			if ((a & 1) == 0) {
				a ^= 8;
			} else {
				b ^= 8;
			}
		}
		return diffAngle16(a, b) == 1 ? a : b;
	}
	public static int getType(int mx, int my) {
		if (!isRegion(mx, my)) return AKICHI;
		return Data[my * Width + mx];
	}
	public static void init(int width, int height) {
		Width = width;
		Height = height;
		Data = new sbyte[Width * Height];
		Angle = new sbyte[Width * Height];
		for (int i = 0; i < 10000; i++) {
			set(TUGame.rnd(Width), TUGame.rnd(Height), BUILDING, 0);
		}
		for (int i = 0; i < 1000000; i++) {
			set(TUGame.rnd(Width), TUGame.rnd(Height), HATAKE, 0);
		}
		for (int i = 0; i < 100000; i++) {
			set(TUGame.rnd(Width), TUGame.rnd(Height), HOUSE5, 0);
		}
		for (int i = 0; i < 100000; i++) {
			set(TUGame.rnd(Width), TUGame.rnd(Height), HOUSE, 0);
		}
		for (int i = 0; i < 100000; i++) {
			set(TUGame.rnd(Width), TUGame.rnd(Height), HOUSE3, 0);
		}
		for (int i = 0; i < 100000; i++) {
			set(TUGame.rnd(Width), TUGame.rnd(Height), HOUSE2, 0);
		}
		for (int i = 0; i < 100000; i++) {
			set(TUGame.rnd(Width), TUGame.rnd(Height), HOUSE1, 0);
		}
		for (int i = 0; i < Height; i++) {
			set(16, i, AZEMICHI, 4);
		}
		for (int i = 0; i < Width; i++) {
			set(i, 16, RAIL, 0);
		}
		for (int i = 4; i < 29; i++) {
			set(i, 16, PLATFORM, 0);
			set(i, 17, PLATFORM, 8);
		}
		set(16, 15, EKISYA, 0);
	}
	/// <summary>
	/// Follows fillers left (-1) or up (-2) to the anchor, then resets its four cells to HATAKE and
	/// leaves Angle as it is. Other types are left to be overwritten.
	/// </summary>
	public static void del(int mx, int my) {
		int t = getType(mx, my);
		if (t == -1) {
			del(mx - 1, my);
		} else if (t == -2) {
			del(mx, my - 1);
		} else if (isTwice(t)) {
			setType(mx, my, HATAKE);
			setType(mx + 1, my, HATAKE);
			setType(mx, my + 1, HATAKE);
			setType(mx + 1, my + 1, HATAKE);
		}
	}
	/// <summary>
	/// Length is the half-cell vector length times 50: (2,0) gives 100, (2,2) gives 141.42 and
	/// (2,1) gives 111.80.
	/// </summary>
	public static float getRailLength(int a) {
		if ((a & 3) == 0) return 100;
		if ((a & 1) == 0) return 141.4214f;
		return 111.8034f;
	}
	public static int getRailGX(int mx, int my, bool rev) {
		return mx * 2 + getNextRailX(getAngle(mx, my), rev);
	}
	public static int getRailGY(int mx, int my, bool rev) {
		return my * 2 + getNextRailY(getAngle(mx, my), rev);
	}
	/// <summary>
	/// Gives world x at pos units back from the tile's exit point toward its entry. For angle 0
	/// forward at mx, pos 0 gives 100 mx + 50 and pos 100 gives 100 mx - 50.
	/// </summary>
	public static float getRailX(int mx, int my, bool rev, float pos) {
		int a = getAngle(mx, my);
		return getRailGX(mx, my, rev) * 50 - getRailDX(a, rev) * 50 * pos / getRailLength(a);
	}
	public static float getRailY(int mx, int my, bool rev, float pos) {
		int a = getAngle(mx, my);
		return getRailGY(mx, my, rev) * 50 - getRailDY(a, rev) * 50 * pos / getRailLength(a);
	}
	public static bool isRail(int mx, int my) {
		int t = getType(mx, my);
		return t == RAIL || t == POINT || t == PLATFORM;
	}
	public static bool isRegion(int mx, int my) {
		return 0 <= mx && mx < Width && 0 <= my && my < Height;
	}
	public static bool isTwice(int t) {
		return t == HOUSE || t == HOUSE1 || t == HOUSE2 || t == HOUSE3 || t == HOUSE5 || t == BUILDING;
	}
	/// <summary>
	/// Clears any two-by-two object covering the cell first. A two-by-two type then claims the
	/// right, lower and diagonal cells as fillers. Returns false only when the cell is off the map.
	/// </summary>
	public static bool set(int mx, int my, sbyte t, sbyte a) {
		if (!isRegion(mx, my)) return false;
		del(mx, my);
		setType(mx, my, t);
		Angle[my * Width + mx] = a;
		if (isTwice(t)) {
			set(mx + 1, my, -1, 0);
			set(mx, my + 1, -2, 0);
			set(mx + 1, my + 1, -2, 0);
		}
		return true;
	}
	public static int set(int[] xyta) {
		for (int i = 0; i < xyta.Length; i += 4) {
			if (!set(xyta[i], xyta[i + 1], (sbyte)xyta[i + 2], (sbyte)xyta[i + 3])) return i / 4;
		}
		return xyta.Length / 4;
	}
	/// <summary>
	/// Quads that land on plain rail one step off in angle are rewritten in the caller's array as
	/// POINT quads. Returns how many quads set wrote, stopping at the first off-map one.
	/// </summary>
	public static int setRail(int[] xyta) {
		for (int i = 0; i < xyta.Length; ) {
			if (!isRegion(xyta[i], xyta[i + 1])) break;
			if (getType(xyta[i], xyta[i + 1]) != RAIL) {
				i += 4;
				continue;
			}
			int a = getAngle(xyta[i], xyta[i + 1]);
			if (Math.Abs(diffAngle8(a, xyta[i + 3])) == 1) {
				xyta[i + 2] = POINT;
				xyta[i + 3] = getPointAngle(a, xyta[i + 3]);
			}
			i += 4;
		}
		return set(xyta);
	}
	public static bool setType(int mx, int my, sbyte t) {
		if (!isRegion(mx, my)) return false;
		Data[my * Width + mx] = t;
		return true;
	}
}
