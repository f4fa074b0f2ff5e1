using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to rate the game in the store.
/// </summary>
public class GameRates : SimpleMenu<GameRates>
{
    [SerializeField] Button rateButton;
    [SerializeField] Button closeButton;

    void Start()
    {
        rateButton.onClick.AddListener(() =>
        {
            NPBinding.Utility.RateMyApp.AskForReview();
            Hide();
        });
        closeButton.onClick.AddListener(Hide);
    }
}
