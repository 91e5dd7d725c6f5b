/*
 * Saves a two-card game and loads it into a new object found by name. It checks every card field,
 * the picture's size and pixels, and that card text never appears in plain form in the raw file.
 * Each test points UNITY_DATA_PATH at its own temporary folder, which is deleted on dispose.
 * Parallel runs are turned off for the assembly because environment variables and the console are
 * shared by the whole process.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests : IDisposable
{
	readonly string dataFolder = Path.Combine(Path.GetTempPath(), "werewolf-game-master-test-" + Guid.NewGuid().ToString("N"));

	public SaveTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataFolder);
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		Directory.Delete(dataFolder, true);
	}

	[Fact]
	public void GameWithTwoCardsReadsBackFromItsEncryptedFile()
	{
		Texture2D picture = new Texture2D(3, 2);
		picture.SetPixels(new[] { Color.red, Color.white, Color.black, Color.white, Color.red, Color.black });
		GameClass game = new GameClass { gameName = "Village", gameDescription = "A quiet night" };
		game.cards.Add(new CardClass { cardName = "Seer", cardDescription = "Sees a role", value = 7, special = true, wakesUpFirst = true, cardTexture = picture });
		game.cards.Add(new CardClass { cardName = "Werewolf", value = -6, isStaple = true, wakesUpLast = true });
		game.Save();

		// Only the name is set before Load; it picks the file game_Village that Save wrote.
		GameClass loaded = new GameClass { gameName = "Village" };
		loaded.Load();

		Assert.True(loaded.loadedSuccessfully);
		Assert.Equal("A quiet night", loaded.gameDescription);
		Assert.Equal(new[] { "Seer", "Werewolf" }, loaded.cardNames);
		CardClass seer = loaded.cards[0];
		CardClass wolf = loaded.cards[1];
		Assert.Equal(("Sees a role", 7, true, true, false, false), (seer.cardDescription, seer.value, seer.special, seer.wakesUpFirst, seer.wakesUpLast, seer.isStaple));
		Assert.Equal((-6, false, true, false, true), (wolf.value, wolf.special, wolf.isStaple, wolf.wakesUpFirst, wolf.wakesUpLast));
		Assert.Equal((3, 2), (seer.cardTexture.width, seer.cardTexture.height));
		Assert.Equal(Color.red, seer.cardTexture.GetPixel(0, 0));
		Assert.Equal(Color.black, seer.cardTexture.GetPixel(2, 1));
		Assert.Null(wolf.cardTexture);
		// Latin1 maps each byte to one character, so any plain text stored in the file would be
		// found.
		string onDisk = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(dataFolder, "game_Village")));
		Assert.DoesNotContain("Werewolf", onDisk);
		Assert.DoesNotContain("Sees a role", onDisk);
	}
}
