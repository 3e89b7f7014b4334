/*
 * Checks the splash for both games: the game scene loads behind it, the tap prompt appears after
 * loading, a tap removes the splash, and the back key asks before quitting.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SplashTests
	{
		[Theory]
		[InlineData("ChaseScene", typeof(Menu))]
		[InlineData("MainMenu", typeof(MainMenuDemo))]
		public void SplashShowsTapPromptAfterLoadingThenHidesOnTap(string game, System.Type gameMenu)
		{
			Host.Start(game);
			Assert.DoesNotContain("Tap to Continue", Host.Screen());
			Host.Do("wait 1.5");
			Assert.True(Object.FindObjectOfType(gameMenu) != null, "the game scene is loaded behind the splash");
			Assert.Contains("Tap to Continue", Host.Screen());
			Host.Do("tap");
			Assert.True(LoadingScript.GetInstance.continueLoading);
			Assert.DoesNotContain("Tap to Continue", Host.Screen());
			Assert.Null(EngineHost.FindAnyByName("SplashTexture", true));
		}

		[Fact]
		public void BackKeyOnSplashAsksToQuitAndYesQuits()
		{
			Host.Start();
			Assert.NotNull(LoadingScript.GetInstance);
			// Escape opens the quit dialog: No closes it without quitting, and OK on a second
			// Escape sets QuitRequested.
			Host.Do("key Escape");
			Assert.Contains("Quit Game?", Host.Screen());

			Host.Do("click NoButton");
			Assert.DoesNotContain("Quit Game?", Host.Screen());
			Assert.False(EngineHost.QuitRequested);

			Host.Do("key Escape");
			Host.Do("click OkButton");
			Assert.True(EngineHost.QuitRequested);
		}
	}
}
