/*
 * Runs GameTask callbacks either one at a time or all at once, and passes the owning GameStack to
 * each task. In sequential mode a later task runs only when Next is called again.
 */
using System;
using System.Collections.Generic;

using UnityEngine.Events;

public class GameTask {

	private GameStack gameStack;
	private Action<GameStack> action;
	public GameTask(GameStack _gameStack, Action<GameStack> _action) {
		this.gameStack = _gameStack;
		this.action = _action;
	}

	public void Invoke() {
		action(gameStack);
	}
}

public class GameStack {
	public bool parallel;
	public List<GameTask> stack = new List<GameTask>();
	private int currentTask = -1;
	
	public GameStack(bool _parallel) {
		this.parallel = _parallel;
	}

	public void Run() {
		Next();

		if (parallel) {
			foreach (var task in stack) {
				task.Invoke();
			}
		}
	}

	public void Add(GameTask _task) {
		stack.Add(_task);
	}

	public void Next() {
		// The pre-increment advances the index in both modes, but a task is invoked only in
		// sequential mode. With two tasks: Run invokes task 0, Next invokes task 1, and a third
		// Next moves the index to 2, so Running becomes false.
		if (++currentTask <= stack.Count - 1 && !parallel && stack.Count > 0) {
			stack[currentTask].Invoke();
		}
	}

	public bool Running() {
		return currentTask < stack.Count;
	}
}
