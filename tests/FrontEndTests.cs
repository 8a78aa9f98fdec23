using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("game")]
public class FrontEndTests
{
	static Text Label(string key)
	{
		var go = new GameObject("label", typeof(RectTransform));
		go.AddComponent<Text>().text = key;
		go.AddComponent<LocalizedString>();
		return go.GetComponent<Text>();
	}

	[Fact]
	public void F4_LanguageFilePicksTheColumn_MissingKeyShowsTheKey()
	{
		var assets = Path.Combine(Path.GetTempPath(), "game-assets-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(assets, "StreamingAssets"));
		Directory.CreateDirectory(Path.Combine(assets, "Resources"));
		File.Copy(Path.Combine(TestGame.RepoAssets, "Resources", "localization.txt"), Path.Combine(assets, "Resources", "localization.txt"));
		File.WriteAllText(Path.Combine(assets, "StreamingAssets", "language.txt"), "de");
		using (new TestGame(assets))
		{
			var loader = new GameObject("LocalizationLoader");
			Engine.Load(() =>
			{
				var l = loader.AddComponent<LocalizationLoader>();
				l.lang = new TextAsset(File.ReadAllText(Path.Combine(assets, "Resources", "localization.txt")));
			});
			var profiles = Label("profiles");
			var missing = Label("no_such_key");
			Engine.Run(0.1f);
			Assert.Equal("Profile", profiles.text);
			Assert.Equal("no_such_key", missing.text);
		}
		Directory.Delete(assets, true);
	}
}
