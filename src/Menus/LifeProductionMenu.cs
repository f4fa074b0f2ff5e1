using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Shows how long the life in production still takes.
/// </summary>
public class LifeProductionMenu : SimpleMenu<LifeProductionMenu>
{
    [SerializeField] TextMeshProUGUI remainingTimeText;
    [SerializeField] Button closeButton;

    [Inject] LifeProduction lifeProduction;

    void Start()
    {
        closeButton.onClick.AddListener(Hide);
    }

    void Update()
    {
        remainingTimeText.text = lifeProduction.remainingTime.ToString(@"mm\:ss");
    }
}
