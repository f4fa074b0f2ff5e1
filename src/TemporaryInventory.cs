/*
 * Keeps the level's bullet count and pistol flag, and publishes each assigned value, even when it
 * equals the old one. The subjects replay nothing, so subscribers see only later assignments and
 * must read the property for the current value.
 */
using System;
using UniRx;

/// <summary>
/// Bullets and pistol picked up in the current level; never saved.
/// </summary>
public class TemporaryInventory
{
    readonly Subject<int> bulletsChanged = new Subject<int>();
    readonly Subject<bool> gotPistolChanged = new Subject<bool>();
    int m_bullets;
    bool m_gotPistol;

    public int bullets
    {
        get => m_bullets;
        set
        {
            m_bullets = value;
            bulletsChanged.OnNext(value);
        }
    }

    public bool gotPistol
    {
        get => m_gotPistol;
        set
        {
            m_gotPistol = value;
            gotPistolChanged.OnNext(value);
        }
    }

    public IObservable<int> BulletsAsObservable() => bulletsChanged;

    public IObservable<bool> GotPistolAsObservable() => gotPistolChanged;
}
