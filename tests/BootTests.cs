using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
	public BootTests()
	{
		TestGame.Reset();
	}

	[Fact]
	public void FirstRunGoesThroughTheSplashToTheLegalScene()
	{
		Scenes.StartGame();
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.c_legal, 30f));
	}
}
