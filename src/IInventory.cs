using System;

/// <summary>
/// Lives, bullets and pistol of the player, as the menus and the gameplay see them.
/// </summary>
public interface IInventory
{
    int life { get; }
    int bullets { get; }
    bool gotPistol { get; }

    void SpendBullet(int amount);

    IObservable<int> LifeAsObservable();
}
