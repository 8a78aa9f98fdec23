// The scenes in build order, as the engine's build settings list them: each name with the builder that makes its objects.
using UnityEngine.SceneManagement;

public static class Scenes
{
	public static void Register()
	{
		SceneManager.Register("boot", BootScene.Build);
		SceneManager.Register("menu", MenuScene.Build);
		// Further scenes, in build order, one line each: SceneManager.Register("name", NameScene.Build);
		// (the location scenes the chapter scripts change to, the hidden-object scenes, "solitaire", "homap", the event scene)
		SceneManager.Register("office", OfficeScene.Build);
		SceneManager.Register("palace", PalaceScene.Build);
		SceneManager.Register("garden", GardenScene.Build);
		SceneManager.Register("ho_study", HiddenObjectScenes.Build);
		SceneManager.Register("solitaire", SolitaireScene.Build);
		SceneManager.Register("homap", HomapScene.Build);
		SceneManager.Register("fair", FairScene.Build);
	}
}
