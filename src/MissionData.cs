/*
 * Script-visible mission data: the action cost strings, an action count and a title localization
 * key.
 */
using MoonSharp.Interpreter;

[MoonSharpUserData()]
public class MissionData
{
	public string[] actionCost {get; set;}
	public int actionCount {get; set;}
	public string localizedTitleKey {get; set;}
}
