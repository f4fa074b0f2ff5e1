/*
 * Shows a hardcore stage's saved best time and turn count under a localized level title, and lets
 * the player replay that stage. Show opens the menu and then stores the stage on the instance, so
 * Play knows which scene to load. Play checks the injected inventory's lives and opens the
 * out-of-lives menu instead of loading when none are left.
 */
using HardcoreMode;
using Renbevan.LocalizationTool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace MyGames.Menus
{
    /// <summary>
    /// The best result of a hardcore stage; play loads the stage's scene when lives remain, as StageReportMenu
    /// does.
    /// </summary>
    public class HardcoreScoreReportMenu : Menu<HardcoreScoreReportMenu>
    {
        [SerializeField] TextMeshProUGUI levelTitleText;
        [SerializeField] TextMeshProUGUI timerText;
        [SerializeField] TextMeshProUGUI turnsText;
        [SerializeField] Button closeButton;
        [SerializeField] Button playButton;

        [Inject] Inventory inventory;

        HardcoreStage stage;

        void Start()
        {
            playButton.onClick.AddListener(Play);
            closeButton.onClick.AddListener(Close);
        }

        public void Play()
        {
            if (inventory.life > 0)
            {
                SceneLoader.LoadScene(stage.buildIndex);
            }
            else
            {
                YourLifeIsOverMainMenu.Show();
            }
        }

        public static void Show(HardcoreStage hardcoreStage, HardcoreScoreData hardcoreScore, int levelNumber)
        {
            Open();
            instance.stage = hardcoreStage;
            instance.levelTitleText.text = $"{LocalizationService.GetString("Generic/level")} {levelNumber}";
            instance.timerText.text = HardcoreStringFormatter.TimeToString(hardcoreScore.time);
            // Turns are formatted against the stage's challenge turn limit, which comes from
            // hardcoreStage rather than from the score.
            instance.turnsText.text = HardcoreStringFormatter.TurnCounterToString(hardcoreScore.movesCounter, hardcoreStage.challengeData.maxTurns);
        }
    }
}
