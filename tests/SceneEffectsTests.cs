/*
 * Tests that drive a game run by script and check how scene parts behave: parallax fields that
 * loop and reset, a Letter that takes a character from a word, and DisableInMainMenu hiding
 * objects in the menu. Run launches twice with the tutorial flag set between the launches. It then
 * starts play, drops in and makes the player invulnerable, and the first two tests run inside that
 * state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The library parts that the game scene holds, in a run of a player who has done the tutorial.
/// </summary>
public class SceneEffectsTests
{
	static Play Run()
	{
		Play play = new Play();
		play.Launch();
		// The second Launch sees Tutorial_Completed already set to 1.
		SPlayerPrefs.SetInt("Tutorial_Completed", 1);
		play.Launch();
		play.Do("wait 1\nsend Game playGame\nwait 3\nsend Game DropAfterStart\nwait 0.1");
		Logic.main.isInvulnerable = true;
		return play;
	}

	static string Order(FieldMover mover)
	{
		// Keeps the last character of each field name in list order, so fields named Ground0,
		// Ground1, Ground2 rotated once give "1,2,0".
		return string.Join(",", mover.fields.Select(field => field.name.Substring(field.name.Length - 1)));
	}

	[Fact]
	public void TheRunDrivesTheParallaxWhoseFieldsLoopAndResetInOrder()
	{
		using (Play play = Run())
		{
			FieldMover ground = Play.Get<FieldMover>("Ground");
			Assert.Equal(50, Logic.main._currentSpeed);
			Assert.Equal(250, ground.speed);
			Assert.Equal(100, Play.Get<FieldMover>("Background").speed);
			Assert.Equal(20 + 25, Play.Get<FieldMover>("Clouds").speed);
			// Waits up to 10 for the first field to move to the end of the list.
			Assert.True(Play.Until(() => Order(ground) == "1,2,0", 10));
			float x = ground.fields[0].transform.localPosition.x;
			Assert.InRange(x, -20, 0);
			// Fields sit 2048 apart, compared to one decimal place.
			Assert.Equal(x + 2048, ground.fields[1].transform.localPosition.x, 1);
			Assert.Equal(x + 4096, ground.fields[2].transform.localPosition.x, 1);
			play.Do("send Game onPauseTap\nsend Game RestartAll");
			// After pause and RestartAll, the list must return to its starting order within 2.
			Assert.True(Play.Until(() => Order(ground) == "0,1,2", 2));
			Assert.InRange(ground.fields[0].transform.localPosition.x, -20, 0);
		}
	}

	[Fact]
	public void ALetterTakesItsLetterFromTheWord()
	{
		using (Run())
		{
			Assert.True(Play.Until(() => Host.SceneObjects().Exists(go => go.GetComponent<Letter>()), 40));
			Letter letter = Host.SceneObjects().Find(go => go.GetComponent<Letter>()).GetComponent<Letter>();
			// One step passes before the letter and its TextMesh text are read.
			Host.Step();
			// letter.letter is a char, so this checks it is one of the characters in "LAMP".
			Assert.Contains(letter.letter, "LAMP");
			Assert.Equal(letter.letter.ToString(), letter.GetComponent<TextMesh>().text);
		}
	}

	[Fact]
	public void DisableInMainMenuHidesItsObjectsWhileInTheMenu()
	{
		using (Play play = new Play())
		{
			play.Launch();
			GameObject holder = new GameObject("HudExtras");
			// The holder stays inactive while the component is added and given disableObjects, so
			// the activation check sees the list already set; the later off and on toggle repeats
			// that check outside the menu.
			holder.SetActive(false);
			GameObject hud = new GameObject("Hud");
			holder.AddComponent<DisableInMainMenu>().disableObjects = new[] { hud };
			holder.SetActive(true);
			Assert.False(hud.activeSelf);
			play.Do("send Game playGame\nwait 1");
			holder.SetActive(false);
			holder.SetActive(true);
			Assert.True(hud.activeSelf);
		}
	}
}
