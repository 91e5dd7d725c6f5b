using System;

/// <summary>
/// The start: builds the scene, then reads commands from standard input until it ends, quit or the app quits.
/// </summary>
public static class Program
{
	public static void Main()
	{
		SceneBuilder.Build();
		Player player = new Player();
		string line;
		while ((line = Console.ReadLine()) != null && player.Execute(line))
		{
		}
	}
}
