/*
 * Defines eight directions numbered 1–8, 45° apart, starting at Right = 0°. Helpers convert them
 * to and from angles and one- or two-letter keys, mirror them, and step to neighbours with
 * wrap-around.
 */
using System;

public enum IsoDirection
{
    None, // special placeholder

    Right = 1,
    RightForward,
    Forward,
    LeftForward,
    Left,
    LeftBack,
    Back,
    RightBack,
}

public static class IsoDirectionUtil
{
    public static readonly IsoDirection[] arrNone = new IsoDirection[] { IsoDirection.None };

    public const IsoDirection DEFAULT_DIRECTION = IsoDirection.Back;
    public const int ANGLE_BETWEEN_DIRECTIONS = 45;

    public static int GetAngle(this IsoDirection direction)
    {
        // Back (7) gives 270. None gives −45.
        return ((int)direction - 1) * ANGLE_BETWEEN_DIRECTIONS;
    }

    public static IsoDirection ByAngle(float angle)
    {
        // Wraps into [0, 360), so −30 becomes 330.
        angle -= 360 * (int)Math.Floor(angle / 360);

        // Rounds to the nearest 45° slot. 330 gives 7, which is RightBack. 350 gives 8, which
        // wraps to 0, which is Right.
        var divDir = (int)Math.Round((double)(angle / ANGLE_BETWEEN_DIRECTIONS));

        // 8 % 8 -> right
        if (divDir == 8) divDir = 0;

        return (IsoDirection)divDir + 1;
    }

    public static string GetKey(this IsoDirection direction)
    {
        switch (direction)
        {
            case IsoDirection.Forward: return "f";
            case IsoDirection.RightForward: return "rf";
            case IsoDirection.Right: return "r";
            case IsoDirection.RightBack: return "rb";
            case IsoDirection.Back: return "b";
            case IsoDirection.LeftBack: return "lb";
            case IsoDirection.Left: return "l";
            case IsoDirection.LeftForward: return "lf";
            default: throw new ArgumentOutOfRangeException("direction", direction, null);
        }
    }

    public static IsoDirection ByKey(string key)
    {
        switch (key)
        {
            case "f": return IsoDirection.Forward;
            case "rf": return IsoDirection.RightForward;
            case "r": return IsoDirection.Right;
            case "rb": return IsoDirection.RightBack;
            case "b": return IsoDirection.Back;
            case "lb": return IsoDirection.LeftBack;
            case "l": return IsoDirection.Left;
            case "lf": return IsoDirection.LeftForward;
            default: throw new ArgumentOutOfRangeException("key", key, null);
        }
    }

    public static bool IsReflection(this IsoDirection direction)
    {
        // Only Left, Right and RightForward return true.
        return direction == IsoDirection.Left ||
               direction == IsoDirection.Right ||
               direction == IsoDirection.RightForward;
    }

    public static IsoDirection GetReflectedDirection(this IsoDirection direction)
    {
        if (direction == IsoDirection.Right || direction == IsoDirection.None)
            return direction;

        // Forward and Back swap. LeftForward and RightBack swap, and so do RightForward and
        // RightBack's mirror pair. Left stays Left. Right is handled above because 10 − 1 = 9 is
        // out of range.
        return (IsoDirection)(10 - (int)direction); // 2 + 8, 3 + 7
    }

    public static IsoDirection GetNext(this IsoDirection direction, bool clockwise)
    {
        if (direction == IsoDirection.None)
            return IsoDirection.None;

        var add = clockwise ? 1 : -1;
        var target = (int)direction + add;

        // Wraps 8 to 1 in one direction and 1 to 8 in the other.
        if (target > 8)
        {
            target = 1;
        }
        else if (target < 1)
        {
            target = 8;
        }

        return (IsoDirection)target;
    }
}
