using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Offers the daily reward; its button gives it through DailyRewardSystem.
/// </summary>
public class DailyRewardMenu : SimpleMenu<DailyRewardMenu>
{
    [SerializeField] TextMeshProUGUI rewardText;
    [SerializeField] Button claimButton;

    [Inject] DailyRewardSystem dailyRewardSystem;

    void Start()
    {
        rewardText.text = $"+{DailyRewardSystem.REWARD_COINS}";
        claimButton.onClick.AddListener(() =>
        {
            dailyRewardSystem.GiveReward();
            Hide();
        });
    }
}
