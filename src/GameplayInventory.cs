/*
 * Presents the saved Inventory and a TemporaryInventory as a single inventory during gameplay.
 * Money earned is held in internalMoney until Save folds it into the saved total. Bullets are
 * summed across both stores and spent from the temporary one first, and the pistol counts as owned
 * if any source has it. The observables merge change signals from every source and emit the
 * recomputed combined value.
 */
using System;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

public class GameplayInventory : IInventory, IDisposable
{
    [ShowInInspector] readonly Inventory inventory;
    [ShowInInspector] readonly TemporaryInventory temporaryInventory;

    [ShowInInspector] public int internalMoney;
    [ShowInInspector] public bool internalGotPistol;

    readonly Subject<int> moneySubject;
    readonly Subject<bool> gotPistolSubject;

    public GameplayInventory(Inventory inventory, TemporaryInventory temporaryInventory)
    {
        this.inventory = inventory;
        this.temporaryInventory = temporaryInventory;

        internalGotPistol = inventory.gotPistol;

        moneySubject = new Subject<int>();
        gotPistolSubject = new Subject<bool>();
    }

    public int bullets => inventory.bullets + temporaryInventory.bullets;

    public int life
    {
        get => inventory.life;
        set => inventory.life = value;
    }

    /// <summary>
    /// Saved 100 plus 30 earned this session reads as 130.
    /// </summary>
    public int money => internalMoney + inventory.m_money;

    public bool gotPistol
    {
        get => inventory.gotPistol || internalGotPistol || temporaryInventory.gotPistol;
        set
        {
            internalGotPistol = value;
            gotPistolSubject.OnNext(gotPistol);
        }
    }

    public bool hasInfiniteLives => inventory.hasInfiniteLives;

    public void Save()
    {
        inventory.gotPistol = gotPistol;
        // Writing m_money directly skips Inventory's money setter and its event and auto save.
        // Resetting internalMoney keeps the total unchanged, so 100 + 30 becomes 130 + 0.
        inventory.m_money = money;
        internalMoney = 0;
    }

    public void AddMoney(int amount)
    {
        internalMoney += amount;
        moneySubject.OnNext(money);
    }

    public void SpendMoney(int amount)
    {
        // Earned money is spent first. With 30 earned, spending 50 gives -20, so 20 comes off the
        // saved money and internalMoney drops to 0; spending 10 instead leaves 20 earned.
        var troco = internalMoney;
        troco -= amount;

        if (troco < 0)
        {
            inventory.money -= Mathf.Abs(troco);
            internalMoney = 0;
        }
        else
        {
            internalMoney = troco;
        }

        moneySubject.OnNext(money);
    }

    /// <summary>
    /// Added bullets go to the saved stock, not the temporary one.
    /// </summary>
    public void AddBullet(int amount) => inventory.bullets += amount;

    public void SpendBullet(int amount)
    {
        // Each bullet is taken from temporary stock before saved stock.
        for (var i = 0; i < amount; i++)
            if (temporaryInventory.bullets > 0)
                temporaryInventory.bullets--;
            else
                inventory.bullets--;
    }

    public IObservable<int> LifeAsObservable() => inventory.LifeAsObservable();

    /// <summary>
    /// The merged values are discarded and money is recomputed, so subscribers get the combined
    /// total.
    /// </summary>
    public IObservable<int> MoneyAsObservable() => Observable.Merge(moneySubject, inventory.MoneyAsObservable()).Select(_ => money);

    public IObservable<bool> GotPistolAsObservable()
        => Observable.Merge(gotPistolSubject, inventory.GotPistolAsObservable(), temporaryInventory.GotPistolAsObservable()).Select(_ => gotPistol);

    public IObservable<int> BulletsAsObservable() => Observable.Merge(inventory.BulletsAsObservable(), temporaryInventory.BulletsAsObservable()).Select(_ => bullets);

    public void Dispose()
    {
        moneySubject.Dispose();
        gotPistolSubject.Dispose();
    }
}
