/*
 * Finds paths on a width by height grid of cells stored row by row, at index y * width + x. A
 * position maps to the nearest cell counted from origin in cellSize steps. A breadth-first search
 * over four neighbours records each reached cell's predecessor in previous, and the path is
 * rebuilt backward from the goal. The result is null when either end is off the grid, or the goal
 * is blocked or unreachable.
 */
using System.Collections.Generic;
using UnityEngine;

public class NavigationComponent : MonoBehaviour
{
	public int width;
	public int height;
	public float cellSize = 1f;
	public Vector3 origin;
	public bool[] walkable;

	public Vector3 GetIsoPosition(Vector2 node)
	{
		return origin + new Vector3(node.x * cellSize, node.y * cellSize, 0f);
	}

	public LinkedList<PathNodeData> GetPath(Vector3 fromIso, Vector3 toIso)
	{
		int start = GetNode(fromIso);
		int goal = GetNode(toIso);
		// Only the goal must be walkable; the start cell is not checked.
		if (start < 0 || goal < 0 || !walkable[goal])
		{
			return null;
		}

		int[] previous = new int[width * height];
		for (int i = 0; i < previous.Length; i++)
		{
			previous[i] = -1;
		}
		// The start points to itself, so it counts as visited and ends the backtracking loop.
		previous[start] = start;

		Queue<int> queue = new Queue<int>();
		queue.Enqueue(start);
		// The search stops once the goal is reached; breadth-first order makes the path one with
		// the fewest steps.
		while (queue.Count > 0 && previous[goal] < 0)
		{
			int node = queue.Dequeue();
			int x = node % width;
			int y = node / width;
			Visit(node, x + 1, y, previous, queue);
			Visit(node, x - 1, y, previous, queue);
			Visit(node, x, y + 1, previous, queue);
			Visit(node, x, y - 1, previous, queue);
		}

		if (previous[goal] < 0)
		{
			return null;
		}

		LinkedList<PathNodeData> path = new LinkedList<PathNodeData>();
		int current = goal;
		path.AddFirst(new PathNodeData { x = current % width, y = current / width });
		while (current != start)
		{
			current = previous[current];
			path.AddFirst(new PathNodeData { x = current % width, y = current / width });
		}
		return path;
	}

	private void Visit(int from, int x, int y, int[] previous, Queue<int> queue)
	{
		if (x < 0 || y < 0 || x >= width || y >= height)
		{
			return;
		}

		int node = y * width + x;
		if (previous[node] >= 0 || !walkable[node])
		{
			return;
		}

		previous[node] = from;
		queue.Enqueue(node);
	}

	private int GetNode(Vector3 iso)
	{
		// This is the inverse of GetIsoPosition, rounding to the nearest cell: with origin 0 and
		// cellSize 1, x = 2.6 gives column 3.
		int x = Mathf.RoundToInt((iso.x - origin.x) / cellSize);
		int y = Mathf.RoundToInt((iso.y - origin.y) / cellSize);
		if (x < 0 || y < 0 || x >= width || y >= height)
		{
			return -1;
		}
		return y * width + x;
	}
}
