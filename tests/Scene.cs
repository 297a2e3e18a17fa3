using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine with the first scene's objects (main camera, an enabled
/// FingerGestures, a scene manager and App), and the builders the tests use for the objects a scene
/// would hold. A test fails if a script threw.
/// </summary>
public abstract class Scene : IDisposable
{
    protected GameObject Camera, Prefabs;

    protected Scene()
    {
        Engine.Reset();
        Camera = Obj("Main Camera", new Vector3(0, 0, -10));
        Camera.tag = "MainCamera";
        Camera.AddComponent<Camera>();
        Obj("FingerGestures").AddComponent<FingerGestures>();
        Obj("Mgr").AddComponent<Mgr_MS>();
        Obj("App").AddComponent<App>();
        Prefabs = Obj("Prefabs");
        Prefabs.SetActive(false);
    }

    public virtual void Dispose()
    {
        Assert.Empty(Engine.Errors);
    }

    /// <summary>An object at a world position, under parent if given.</summary>
    protected static GameObject Obj(string name, Vector3 position = default(Vector3), GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    /// <summary>An object with a component whose fields are set before it wakes.</summary>
    protected static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        bool active = go.activeSelf;
        go.SetActive(false);
        T c = go.AddComponent<T>();
        if (setup != null) setup(c);
        go.SetActive(active);
        return c;
    }

    /// <summary>An object with a collider (a trigger if asked) and a body, tagged.</summary>
    protected static GameObject Body(string name, string tag, Vector3 position, bool trigger = false, bool kinematic = false, GameObject parent = null)
    {
        GameObject go = Obj(name, position, parent);
        go.tag = tag;
        go.AddComponent<BoxCollider2D>().isTrigger = trigger;
        go.AddComponent<Rigidbody2D>().isKinematic = kinematic;
        return go;
    }

    protected static bool Logged(string entry) { return Engine.Log.Contains(entry); }
}
