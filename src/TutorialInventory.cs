using System;
using UniRx;

/// <summary>
/// The tutorial's inventory: lives never run out and there is no pistol; nothing is saved.
/// </summary>
public class TutorialInventory : IInventory
{
    public int life => 1;

    public int bullets => 1;

    public bool gotPistol => false;

    public void SpendBullet(int amount)
    {
    }

    public IObservable<int> LifeAsObservable() => Observable.Return(life);
}
