// Stand-in for the Godot 4.4 engine: its node tree, scene tree and input, written from what
// WelroFenGame/src calls. No registry here serves Godot with C#, and GodotSharp's own nodes end the
// process without the native engine, so the example and the tests run the game's scripts on this.
using System.Collections.Generic;

namespace Godot;

public class Node
{
    private readonly List<Node> _children = new();
    private Node _parent;
    private SceneTree _tree;
    private bool _isReady;

    public virtual void _Ready() { }

    public virtual void _Input(InputEvent @event) { }

    public void AddChild(Node node)
    {
        node._parent = this;
        _children.Add(node);
        if (_tree is not null) node.Enter(_tree);
    }

    public void RemoveChild(Node node)
    {
        _children.Remove(node);
        node._parent = null;
        node.Enter(null);
    }

    // A new list each call, as the engine's, so a caller may remove children while it walks them.
    public List<Node> GetChildren(bool includeInternal = false) => new(_children);

    // The engine frees the node at the end of its frame, not at once; here no frames run, and the
    // garbage collector frees it.
    public void QueueFree() { }

    public SceneTree GetTree() => _tree;

    public Viewport GetViewport()
    {
        for (var node = this; node is not null; node = node._parent)
            if (node is Viewport viewport) return viewport;
        return null;
    }

    // Children are ready before their parent, and each node only once, as in the engine.
    internal void Enter(SceneTree tree)
    {
        _tree = tree;
        foreach (var child in GetChildren()) child.Enter(tree);
        if (tree is null || _isReady) return;
        _isReady = true;
        _Ready();
    }
}

public class SceneTree
{
    public SceneTree() => Root.Enter(this);

    public Window Root { get; } = new();

    /// <summary>Set by Quit, so the host's loop knows to end.</summary>
    public bool QuitRequested { get; private set; }

    public void Quit(int exitCode = 0) => QuitRequested = true;
}

public class Viewport : Node
{
    private bool _inputHandled;

    public void SetInputAsHandled() => _inputHandled = true;

    public bool IsInputHandled() => _inputHandled;

    /// <summary>Hands the event to each node's _Input in tree order, until one marks it handled.</summary>
    public void PushInput(InputEvent @event)
    {
        _inputHandled = false;
        Deliver(this, @event);
    }

    private bool Deliver(Node node, InputEvent @event)
    {
        node._Input(@event);
        if (_inputHandled) return true;
        foreach (var child in node.GetChildren())
            if (Deliver(child, @event)) return true;
        return false;
    }
}

public class Window : Viewport { }

public class InputEvent { }

public class InputEventKey : InputEvent
{
    public bool Pressed { get; set; }
    public bool Echo { get; set; }
    public Key Keycode { get; set; }
}

public enum Key
{
    None,
    Escape,
    Q,
    R,
}
