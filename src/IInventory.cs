using System;

/// <summary>
/// Lives, money, bullets and pistol of the player, as the menus and the gameplay see them.
/// </summary>
public interface IInventory
{
    int life { get; set; }
    int bullets { get; }
    int money { get; }
    bool gotPistol { get; }
    bool hasInfiniteLives { get; }

    void Save();

    void AddMoney(int amount);
    void SpendMoney(int amount);
    void AddBullet(int amount);
    void SpendBullet(int amount);

    IObservable<int> LifeAsObservable();
    IObservable<int> MoneyAsObservable();
    IObservable<int> BulletsAsObservable();
    IObservable<bool> GotPistolAsObservable();
}
