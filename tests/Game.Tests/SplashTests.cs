using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SplashTests
	{
		[Fact]
		public void SplashShowsTapPromptAfterLoadingThenHidesOnTap()
		{
			Host.Start();
			Assert.DoesNotContain("Tap to Continue", Host.Screen());
			Host.Do("wait 1.5");
			Assert.Contains("Tap to Continue", Host.Screen());
			Host.Do("tap");
			Assert.True(LoadingScript.GetInstance.continueLoading);
			Assert.DoesNotContain("Tap to Continue", Host.Screen());
		}
	}
}
