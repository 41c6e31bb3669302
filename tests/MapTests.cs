/*
 * Checks MyMap's rail plans, laying, 2x2 buildings and angle folding, and one Train stepping, on
 * the block x 195..259, y 190..214, which the constructor clears to AKICHI before each test. A
 * plan from createRail is read as groups of four ints, x, y, type and angle, closed by a group
 * whose first int is -1 where laying goes ahead and -2 where it can't.
 */
using System.Linq;
using Xunit;

/// <summary>The rules that the jobs rest on, on cells of the game's map far from the others.</summary>
[Collection("Game")]
public class MapTests {
	public MapTests() {
		for (int y = 190; y < 215; y++) {
			for (int x = 195; x < 260; x++) {
				MyMap.set(x, y, MyMap.AKICHI, 0);
			}
		}
	}
	static int[] cell(int[] plan, int i) {
		return plan.Skip(i * 4).Take(4).ToArray();
	}

	[Fact]
	public void CreateRailPlansStraightAndDiagonalRuns() {
		int[] p = MyMap.createRail(200, 200, 205, 200);
		// From x 200 to 205 inclusive: six cells and the closing group, 7 * 4 ints.
		Assert.Equal(7 * 4, p.Length);
		for (int i = 0; i <= 5; i++) {
			Assert.Equal(new[] { 200 + i, 200, MyMap.RAIL, 0 }, cell(p, i));
		}
		Assert.Equal(-1, p[6 * 4]);
		p = MyMap.createRail(200, 200, 204, 204);
		for (int i = 0; i <= 4; i++) {
			Assert.Equal(new[] { 200 + i, 200 + i, MyMap.RAIL, 2 }, cell(p, i));
		}
		p = MyMap.createRail(200, 200, 204, 198);
		// Four across and two down in y: cells 1 and 2 share row 199, with angles 15 and 7.
		Assert.Equal(new[] { 201, 199, MyMap.RAIL, 15 }, cell(p, 1));
		Assert.Equal(new[] { 202, 199, MyMap.RAIL, 7 }, cell(p, 2));
	}

	[Fact]
	public void APlanEndingOnAPlatformTheStationOrASwitchCantBeLaid() {
		foreach (sbyte t in new[] { MyMap.PLATFORM, MyMap.EKISYA, MyMap.POINT }) {
			MyMap.set(215, 200, t, 0);
			int[] p = MyMap.createRail(212, 200, 218, 200);
			// The plan stops on the blocking cell, group 3, and the closing -2 in group 4 is also
			// its last group.
			Assert.Equal(new[] { 215, 200, MyMap.RAIL, 0 }, cell(p, 3));
			Assert.Equal(-2, p[4 * 4]);
			Assert.Equal(-2, p[p.Length - 4]);
		}
	}

	[Fact]
	public void CrossingARailOneStepOffMakesASwitchAndASharperAngleCantBeLaid() {
		MyMap.set(230, 200, MyMap.RAIL, 0);
		int[] p = MyMap.createRail(226, 202, 234, 198);
		// The run crosses the old rail in group 4; setRail makes that cell a POINT of angle 7 and
		// leaves its neighbour at x 229 a RAIL.
		Assert.Equal(new[] { 230, 200, MyMap.RAIL, 7 }, cell(p, 4));
		Assert.Equal(-1, p[p.Length - 4]);
		Assert.Equal(5, MyMap.setRail(p));
		Assert.Equal(MyMap.POINT, MyMap.getType(230, 200));
		Assert.Equal(7, MyMap.getAngle(230, 200));
		Assert.Equal(MyMap.RAIL, MyMap.getType(229, 200));
		MyMap.set(240, 200, MyMap.RAIL, 0);
		p = MyMap.createRail(240, 196, 240, 204);
		Assert.Equal(-2, p[p.Length - 4]);
	}

	static int[] block() {
		return new[] { MyMap.getType(250, 200), MyMap.getType(251, 200), MyMap.getType(250, 201), MyMap.getType(251, 201) };
	}

	[Fact]
	public void A2x2BuildingIsSetAndDeletedFromAnyOfItsCells() {
		foreach (int[] d in new[] { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 0, 1 }, new[] { 1, 1 } }) {
			MyMap.set(250, 200, MyMap.HOUSE, 0);
			// A HOUSE at (250, 200) marks (251, 200) with -1 and row 201 with -2; deleting any of
			// the four cells turns all four into HATAKE.
			Assert.Equal(new int[] { MyMap.HOUSE, -1, -2, -2 }, block());
			MyMap.del(250 + d[0], 200 + d[1]);
			Assert.Equal(Enumerable.Repeat((int) MyMap.HATAKE, 4), block());
		}
	}

	[Fact]
	public void AngleDifferencesFold() {
		// These pairs fit the second angle minus the first, folded into -8..7 for sixteenths (0,
		// 15: 15, then -1) and into -4..3 for eighths, where 8 folds to 0.
		Assert.Equal(-1, MyMap.diffAngle16(0, 15));
		Assert.Equal(1, MyMap.diffAngle16(15, 0));
		Assert.Equal(-8, MyMap.diffAngle16(0, 8));
		Assert.Equal(0, MyMap.diffAngle8(0, 8));
		Assert.Equal(1, MyMap.diffAngle8(7, 0));
		Assert.Equal(-4, MyMap.diffAngle8(0, 4));
	}

	[Fact]
	public void ATrainRunsAcrossCellsAndTurnsAtAReversedOne() {
		for (int x = 200; x < 210; x++) {
			MyMap.set(x, 210, MyMap.RAIL, (sbyte) (x < 204 ? 0 : 8));
		}
		Train t = new Train { X = 200, Y = 210 };
		t.elapse();
		Assert.Equal(201, t.X);
		Assert.Equal(98, t.Position);
		Assert.False(t.Reverse);
		for (int i = 0; i < 150; i++) {
			t.elapse();
		}
		// x 204 is the first cell of angle 8, and Reverse has turned true there.
		Assert.Equal(204, t.X);
		Assert.True(t.Reverse);
		for (int i = 0; i < 100; i++) {
			t.elapse();
		}
		Assert.Equal(206, t.X);
		Assert.True(t.Reverse);
		Assert.Equal(210, t.Y);
	}
}
