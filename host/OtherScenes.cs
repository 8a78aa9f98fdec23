// The scenes outside the story's locations: "homap", where the game goes once it is complete (GameField.EndGame with
// GameComplete = 1), and "fair", the weekly event's scene that the event button's "let's go" loads (EventButton.eventScene).
// Nothing in them is looked up by the scripts: each is a plain world under the board, seen by the main camera, which the
// player may pan and zoom.
public static class HomapScene
{
	public static void Build()
	{
		Plain("homap");
	}

	public static void Plain(string name)
	{
		LocationScene.Build(name, new[]
		{
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
		});
	}
}

public static class FairScene
{
	public static void Build()
	{
		HomapScene.Plain("fair");
	}
}
