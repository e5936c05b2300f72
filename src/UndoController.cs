using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Undo and redo stacks for the program's undo and redo buttons. A new entry clears redo.
/// </summary>
public class UndoController : MonoBehaviour
{
    private readonly Stack<(Action undo, Action redo)> undoStack = new Stack<(Action undo, Action redo)>();
    private readonly Stack<(Action undo, Action redo)> redoStack = new Stack<(Action undo, Action redo)>();

    public static UndoController Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void Add(Action undo, Action redo)
    {
        undoStack.Push((undo, redo));
        redoStack.Clear();
    }

    public void Undo()
    {
        if (undoStack.Count == 0)
        {
            return;
        }

        var entry = undoStack.Pop();
        entry.undo();
        redoStack.Push(entry);
    }

    public void Redo()
    {
        if (redoStack.Count == 0)
        {
            return;
        }

        var entry = redoStack.Pop();
        entry.redo();
        undoStack.Push(entry);
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
