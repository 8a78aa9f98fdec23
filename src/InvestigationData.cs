/*
 * Script-visible data holding an investigation's array of missions.
 */
using MoonSharp.Interpreter;

[MoonSharpUserData()]
public class InvestigationData
{
	public MissionData[] missions {get; set;}
}
