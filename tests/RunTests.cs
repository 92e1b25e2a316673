using UnityEngine;
using Xunit;

public class RunTests
{
	[Fact]
	public void PlayGameStartsARunThatAnObstacleEnds()
	{
		using (Play play = new Play())
		{
			play.Launch();
			Assert.Equal(9, Logic.life);
			play.Do("wait 1\nsend Game playGame\nwait 5");
			Assert.True(Logic.main.isGameStarted);
			float distance = Logic.main._distance;
			Assert.True(distance > 30, "distance " + distance);
			Assert.Contains("Distance: " + (int)distance + " m", play.Do("screen"));
			// The runner never flips: the tutorial's obstacles come on its side and one reaches it.
			play.Do("send CutScene TapToFlip");
			Assert.True(Play.Until(() => Play.Shown("SaveMeWindow")));
			Assert.False(Logic.main.isGameStarted);
			Assert.Equal(8, Logic.life);
			Assert.Contains("Hearts: 8", play.Do("screen"));
		}
	}
}
