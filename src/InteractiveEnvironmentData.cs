/*
 * An empty data type that MoonSharp scripts can use as user data.
 */
using MoonSharp.Interpreter;

[MoonSharpUserData()]
public class InteractiveEnvironmentData
{
}
