using System;

/// <summary>
/// One reward a calendar day, counted from the inventory's last reward date.
/// </summary>
public class DailyRewardSystem
{
    public const int REWARD_COINS = 20;

    readonly Inventory inventory;

    public event Action OnGiveReward;

    public DailyRewardSystem(Inventory inventory)
    {
        this.inventory = inventory;
    }

    public bool HaveReward()
    {
        return inventory.lastDailyReward.Date < DateTime.Now.Date;
    }

    public void GiveReward()
    {
        if (!HaveReward())
        {
            return;
        }

        inventory.AddMoney(REWARD_COINS);
        inventory.dailyRewardCount++;
        inventory.lastDailyReward = DateTime.Now;
        OnGiveReward?.Invoke();
    }
}
