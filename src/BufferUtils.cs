/*
 * Hands out scratch arrays of a given length and takes them back cleared, so callers such as
 * TransformUtil can reuse one array instead of allocating a new one each time.
 */
using System;
using System.Collections.Generic;

public static class BufferUtils<T>
{
    private static readonly Dictionary<int, Stack<T[]>> pool = new Dictionary<int, Stack<T[]>>();

    public static T[] GetArray(int length)
    {
        Stack<T[]> stack;
        if (pool.TryGetValue(length, out stack) && stack.Count > 0)
        {
            return stack.Pop();
        }
        return new T[length];
    }

    // Clears the array, returns it to the pool and leaves the caller's reference null.
    public static void Clear(ref T[] array)
    {
        if (array == null)
        {
            return;
        }
        Array.Clear(array, 0, array.Length);
        Stack<T[]> stack;
        if (!pool.TryGetValue(array.Length, out stack))
        {
            stack = new Stack<T[]>();
            pool[array.Length] = stack;
        }
        stack.Push(array);
        array = null;
    }
}
