using System;
using UnityEngine;

/// <summary>
/// Base of every menu: what the MenuManager asks of the menu on top of its stack.
/// </summary>
public abstract class Menu : MonoBehaviour
{
    /// <summary>
    /// The back key, sent to the top menu; by default it closes the menu.
    /// </summary>
    public virtual void OnBackPressed()
    {
        MenuManager.instance.CloseMenu(this);
    }

    /// <summary>
    /// Called each frame while this menu is the top one and enabled.
    /// </summary>
    public virtual void MyUpdate()
    {
    }

    protected virtual void RunCloseAnimation(Action onCompleted)
    {
        onCompleted?.Invoke();
    }

    internal void RunClose(Action onCompleted)
    {
        Forget();
        RunCloseAnimation(onCompleted);
    }

    internal abstract void Forget();
}

/// <summary>
/// A menu with one instance at a time: Open instantiates its prefab ("Prefabs/&lt;TypeName&gt;") through the
/// MenuManager, or opens the instance already in the scene, and puts it on top of the stack.
/// </summary>
public abstract class Menu<T> : Menu where T : Menu<T>
{
    public static T instance { get; private set; }

    protected virtual void Awake()
    {
        instance = (T) this;
    }

    protected static void Open()
    {
        var manager = MenuManager.instance;
        if (!instance)
        {
            manager.Create<T>();
        }

        manager.OpenMenu(instance);
    }

    /// <summary>
    /// Takes the menu off the stack at once; it is destroyed when its close animation ends.
    /// </summary>
    protected static void Close()
    {
        if (instance)
        {
            MenuManager.instance.CloseMenu(instance);
        }
    }

    internal override void Forget()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    protected virtual void OnDestroy()
    {
        Forget();
    }
}
