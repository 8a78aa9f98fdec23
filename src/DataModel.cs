/*
 * Plain data classes marked as MoonSharp user data, so Lua code run through MoonSharp can read and
 * set their properties. ChapterData is the root record: a season and number, a title localization
 * key, arrays of characters and locations, one newspaper, one key-point comics record and an array
 * of returning-notification groups. User-facing text is carried as localization keys, not as final
 * strings. None of the classes has logic, so nothing here checks for null arrays or out-of-range
 * numbers.
 */
using MoonSharp.Interpreter;

[MoonSharpUserData()]
public class KeyPointComicsPageData {
    public ushort num {get; set;}
    public string localizedDescKey {get; set;}
    public ushort[] dependencies {get; set;}
}

[MoonSharpUserData()]
public class KeyPointsComicsData {
    public ushort season {get; set;}
    public ushort chapter {get; set;}
    public KeyPointComicsPageData[] pages {get; set;}
}

[MoonSharpUserData()]
public class CharacterData {
    public string uid {get; set;}
    public string localizedNameKey {get; set;}
}

[MoonSharpUserData()]
public class LocationData {
    public string uid {get; set;}
    /// <summary>
    /// Backing field for music; the property reads and writes it directly.
    /// </summary>
    private string _music;
    public string music {
        get {
            return _music;
        }
        set {
            _music = value;
        }
    }
}

[MoonSharpUserData()]
public class NewspaperData {
    public string uid {get; set;}
    public string localizedTitleKey {get; set;}
    public string localizedArticleKey {get; set;}
    public string localizedAuthorKey {get; set;}
}

[MoonSharpUserData()]
public class ReturningNotificationData {
    public string localizedTitleKey {get; set;}
    public string localizedDescKey {get; set;}
}

[MoonSharpUserData()]
public class ReturningNotificationsKeyPointData {
    public ushort dependency {get; set;}
    public ReturningNotificationData[] notifications {get; set;}
}

[MoonSharpUserData()]
public class ChapterData {
    public ushort season {get; set;}
    public ushort num {get; set;}
    public string localizedTitleKey {get; set;}

    public CharacterData[] characters {get; set;}
    public LocationData[] locations {get; set;}

    public NewspaperData newspaper {get; set;}
    public KeyPointsComicsData keyPointsComics {get; set;}
    public ReturningNotificationsKeyPointData[] notifications {get; set;}
}
