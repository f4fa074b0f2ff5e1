using System;
using UniRx;

/// <summary>
/// The tutorial's inventory: lives never run out and there is no pistol; nothing is saved.
/// </summary>
public class TutorialInventory : IInventory
{
    readonly Subject<int> moneyChanged = new Subject<int>();

    public int life
    {
        get => 1;
        set { }
    }

    public int bullets => 1;

    public int money { get; private set; }

    public bool gotPistol => false;

    public bool hasInfiniteLives => true;

    public void Save()
    {
    }

    public void AddMoney(int amount)
    {
        money += amount;
        moneyChanged.OnNext(money);
    }

    public void SpendMoney(int amount)
    {
        money = Math.Max(0, money - amount);
        moneyChanged.OnNext(money);
    }

    public void AddBullet(int amount)
    {
    }

    public void SpendBullet(int amount)
    {
    }

    public IObservable<int> LifeAsObservable() => Observable.Return(life);

    public IObservable<int> MoneyAsObservable() => moneyChanged;

    public IObservable<int> BulletsAsObservable() => Observable.Return(bullets);

    public IObservable<bool> GotPistolAsObservable() => Observable.Return(gotPistol);
}
