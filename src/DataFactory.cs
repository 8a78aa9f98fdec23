/*
 * Lets MoonSharp Lua scripts create the game's data objects: each method returns a new, empty
 * instance of one data class, for the script to fill in.
 */
using MoonSharp.Interpreter;

/// <summary>
/// The attribute lets MoonSharp register this type as user data, so a factory instance handed to a
/// script exposes these methods to it.
/// </summary>
[MoonSharpUserData()]
public class DataFactory
{
	public ChapterData CreateChapterData()
	{
		return new ChapterData();
	}

	public CharacterData CreateCharacterData()
	{
		return new CharacterData();
	}

	public LocationData CreateLocationData()
	{
		return new LocationData();
	}

	public ReturningNotificationsKeyPointData CreateReturningNotificationsKeyPointData()
	{
		return new ReturningNotificationsKeyPointData();
	}

	public ReturningNotificationData CreateReturningNotificationData()
	{
		return new ReturningNotificationData();
	}

	public InvestigationData CreateInvestigationData()
	{
		return new InvestigationData();
	}

	public MissionData CreateMissionData()
	{
		return new MissionData();
	}

	public InteractiveEnvironmentData CreateInteractiveEnvironmentData()
	{
		return new InteractiveEnvironmentData();
	}
}
