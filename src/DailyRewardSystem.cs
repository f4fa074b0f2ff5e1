using System;

public class DailyRewardSystem
{
    public event Action OnGiveReward;

    public bool HaveReward()
    {
        throw new NotImplementedException();
    }
}
