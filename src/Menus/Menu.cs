using System;
using UnityEngine;

/// <summary>
/// Base of every menu.
/// </summary>
public abstract class Menu : MonoBehaviour
{
    public virtual void OnBackPressed()
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// A menu with one instance at a time, opened from its prefab.
/// </summary>
public abstract class Menu<T> : Menu where T : Menu<T>
{
    public static T instance { get; private set; }

    protected static void Open()
    {
        throw new NotImplementedException();
    }

    protected static void Close()
    {
        throw new NotImplementedException();
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void MyUpdate()
    {
    }

    protected virtual void RunCloseAnimation(Action onCompleted)
    {
        onCompleted?.Invoke();
    }
}
