using jp.netgamers.free.tugame;
using Xunit;

[Collection("Game")]
public class JobTests {
	[Fact]
	public void NewGameTakesTheTitleAway() {
		Assert.Equal("E電に乗ろう", Game.Form.Text);
		Game.Choose("Btn20");
		Assert.False(((TU2DWindow) Game.Get("WndTitle")).Enable);
	}
}
