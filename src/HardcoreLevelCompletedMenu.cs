/*
 * Shows the hardcore level-completed screen. Show opens the menu and then stores the score and
 * challenge data on the instance. Start reads both to fill the time and turns lines, shows each
 * line only when its bonus was earned, and wires the buttons to the injected game manager. Sharing
 * builds a localized message with one-based level and chapter numbers, attaches a screenshot and
 * opens the native share view. Animation events play sounds by name.
 */
using Renbevan.LocalizationTool;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;
using VoxelBusters.NativePlugins;

public class HardcoreLevelCompletedMenu : Menu<HardcoreLevelCompletedMenu>
{
    [Header("Texts")]
    [FormerlySerializedAs("movesCountText")]
    public TMPro.TextMeshProUGUI turnsText;
    public TMPro.TextMeshProUGUI timerText;
#pragma warning disable 649

    [Header("Lines")]
    [FormerlySerializedAs("moveCounterLineGo")]
    public GameObject turnsLineGO;
    [FormerlySerializedAs("timerLineGo")]
    public GameObject timerLineGO;

    [Header("Buttons")]
    public Button homeButton;
    public Button shareButton;
    public Button restartButton;
    public Button continueButton;

    [Header("Audio")]
    [SerializeField] AudioSource source;
    [SerializeField] AudioSystem.Audio[] audios;

    [Header("Localization")]
    [SerializeField] LocalizedString turnsLocalizedString;
    [SerializeField] LocalizedString timeLocalizedString;
#pragma warning restore 649

    [NonSerialized]
    public HardcoreMode.HardcoreScoreData scoreData;

    [NonSerialized]
    public HardcoreChallengeData challengeData;
    
    [Inject] IGameManager gameManager;

    void Start()
    {
        timerText.text = $"• {timeLocalizedString} {HardcoreMode.HardcoreStringFormatter.TimeToString(scoreData.time)}";
        // Both counts are zero-padded to two digits, e.g. 7 moves against a 10-turn cap gives
        // "07/10".
        turnsText.text = $"• {scoreData.movesCounter:00}/{challengeData.maxTurns:00} {turnsLocalizedString}";

        timerLineGO.SetActive(scoreData.gotTimeBonus);
        turnsLineGO.SetActive(scoreData.gotMoveCounterBonus);
        
        BindButtons();
    }
    
    public static void Show(HardcoreMode.HardcoreScoreData scoreData, HardcoreChallengeData challengeData)
    {        
        Open();
        // Start reads these two fields, so they must be assigned before it runs.
        instance.scoreData = scoreData;
        instance.challengeData = challengeData;

    }

    void BindButtons()
    {
        homeButton.onClick.AddListener(() => 
            gameManager.QuitToMainMenu()
        );

        restartButton.onClick.AddListener(() =>
            gameManager.Restart()
        );

        continueButton.onClick.AddListener(() =>
            gameManager.ContinueToMainMenu()
        );

        shareButton.onClick.AddListener(ShareScore);
    }

    static void ShareScore()
    {
        var shareSheet = new ShareSheet();

        var sceneBuildIndex = SceneBuildIndexUtil.Current();
        var message = LocalizationService.GetString("Share/message");
        shareSheet.Text = string.Format(
            message,
            sceneBuildIndex.levelIndex + 1,
            sceneBuildIndex.chapterIndex + 1
        );
        shareSheet.AttachScreenShot();
        shareSheet.URL = "https://play.google.com/store/apps/details?id=com.Renbevan.UntilDead";
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, (eShareResult result) =>
        {

        });
    }

    [CalledByAnimation]
    void PlaySound(string soundName)
    {
        // The lookup ignores case, so an event naming "Hit" matches an entry named "hit". The
        // first match wins.
        var audio = audios.FirstOrDefault(a => string.Equals(a.name, soundName, StringComparison.InvariantCultureIgnoreCase));

        // A missing entry or missing clip logs an error tied to this menu and plays nothing.
        if (audio == null || audio.clip == null)
        {
            Debug.LogErrorFormat(
                context: this,
                format: "Audio de nome \"{0}\" não foi encontrado ou \"{0}\".clip é nulo",
                soundName
            );

            return;
        }

        source.PlayOneShot(audio.clip);
    }
}
