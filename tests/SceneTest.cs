using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test runs the player's scene on the engine stand-in, in a data folder of its own, and fails if a handler
/// threw.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "werewolf-game-master-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter output = new StringWriter();
	protected readonly Player player = new Player();
	protected SceneBuilder scene;

	protected SceneTest(string screen = null)
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataFolder);
		Environment.SetEnvironmentVariable("UNITY_SCREEN", screen);
		Console.SetOut(output);
		scene = SceneBuilder.Build();
	}

	public void Dispose()
	{
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		Directory.Delete(dataFolder, true);
		Assert.DoesNotContain("Exception", output.ToString());
	}

	protected void Restart()
	{
		scene = SceneBuilder.Build();
	}

	protected void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			player.Execute(line);
		}
	}

	/// <summary>
	/// An object by name, or by a path from a named object: "Balance/Label".
	/// </summary>
	protected static GameObject Obj(string path)
	{
		string[] names = path.Split('/');
		return names.Skip(1).Aggregate(Player.Find(names[0]).transform, (d, n) => d.Find(n)).gameObject;
	}

	protected static string Text(string name) => Obj(name).GetComponent<UILabel>().text;

	protected static string Input(string name) => Obj(name).GetComponent<UIInput>().value;

	protected static bool Ticked(string name) => Obj(name).GetComponent<UIToggle>().value;

	protected static bool Shown(string name) => Obj(name).activeInHierarchy;

	/// <summary>
	/// The names of the tiles in a grid holder.
	/// </summary>
	protected static string[] Tiles(string holder)
	{
		return Obj(holder).transform.Find("ScrollView").Find("Grid").Cast<Transform>().Select(d => d.gameObject.name).ToArray();
	}

	protected void Play(string game, params string[] roles)
	{
		Run("call PlayGameScript populateGameSelect", "call PlayGameScript populatePlayerSelect \"" + game + "SGH\"");
		Run(roles.Select(d => "call PlayGameScript addPlayerPlaymaker " + d + "SCS").ToArray());
	}

	protected string[] NightLines()
	{
		string[] lines = { Text("Description") };
		for (int i = 0; i < 30 && scene.play.isAnyRoundInstructionStillAvailable(); i++)
		{
			Run("call PlayGameScript showNextRoundDescription");
			lines = lines.Append(Text("Description")).ToArray();
		}
		return lines;
	}

	protected static Texture2D Png(string file)
	{
		Texture2D texture = new Texture2D(2, 2);
		Assert.True(texture.LoadImage(File.ReadAllBytes(file)));
		return texture;
	}

	/// <summary>
	/// A 20x30 red picture on disk.
	/// </summary>
	protected string Picture()
	{
		Texture2D texture = new Texture2D(20, 30);
		texture.SetPixels(Enumerable.Repeat(Color.red, 600).ToArray());
		string file = Path.Combine(dataFolder, "picture.png");
		File.WriteAllBytes(file, texture.EncodeToPNG());
		return file;
	}
}
