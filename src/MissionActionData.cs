/*
 * Lua-visible mission action: its type, a timer in seconds and a motivation-text localization key.
 */
using MoonSharp.Interpreter;

[MoonSharpUserData()]
public class MissionActionData {

    public MissionActionType type {get; set;}
    public int timerSeconds {get; set;}
    public string localizedMotivationTextKey {get; set;}
}
