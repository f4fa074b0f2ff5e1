/*
 * Shows a stage's report. Show opens the menu, stores the stage and its score data, refreshes the
 * lines and skulls, and titles it with the one-based level number. Play starts the stage when the
 * player has lives left, keeping the play sound alive through the scene load, and otherwise shows
 * the out-of-lives menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Setups.Stages;
using Zenject;
using Firebase.Analytics;
using UniRx;
using UniRx.Triggers;
using Renbevan.LocalizationTool;
using Menus.MainMenu;
using SdkIntegration.Analytics;

public class StageReportMenu : Menu<StageReportMenu>
{
    [SerializeField] TextMeshProUGUI levelTitleText;
	
	[Header("Stage Report texts")]
	[SerializeField] GameObject levelFinishLineGo;
	[SerializeField] GameObject clueFoundLineGo;
	[SerializeField] GameObject allEnemiesDeadLineGo;

	[Header("Actions")]
	[SerializeField] Button closeButton;
	[SerializeField] Button playButton;

	[Header("Others")]
	[SerializeField] GameObject[] skulls;
	[SerializeField] private AudioSystem.AudioGroup playSound;

	StageScoreData     scoreData;
	Stage stage;

	[Inject] Inventory inventory;

	void Start () {
		playButton.onClick.AddListener (Play);
		closeButton.onClick.AddListener (Close);
	}

	void UpdateReport () {
		// Reset the lines(based on Stage current info.)
		clueFoundLineGo.SetActive (scoreData.clueFound);
		levelFinishLineGo.SetActive (scoreData.finished);
		allEnemiesDeadLineGo.SetActive (scoreData.killedAllEnemies);

        for (int i = 0; i < 3; i++)
        {
            // Skull i shows when score exceeds i, so a score of 2 shows skulls 0 and 1 and hides
            // skull 2; only the first three entries are touched.
            skulls[i].SetActive(scoreData.score > i);
        }
    }

	public void Play () {
        if (inventory.life > 0)
        {
            playSound.Play();
			
            // Checks the audio source each frame and destroys its object on the first frame it is
            // no longer playing.
            playSound.audioSource
                .UpdateAsObservable()
                .First(_ => !playSound.audioSource.isPlaying)
                .Subscribe((_) =>
                {
                    Destroy(playSound.audioSource.gameObject);
                })
                .AddTo(playSound.audioSource);
            
            // Keeps the source alive across the stage load below so the sound is not cut off.
            DontDestroyOnLoad(playSound.audioSource);

            SceneLoader.LoadScene(stage.buildIndex);

            FirebaseAnalytics.LogEvent("gameplay", "begin", SceneBuildIndexUtil.Evaluate(stage.buildIndex).ToString());
        }
        else
        {
            YourLifeIsOverMainMenu.Show();
		}
	}

    public static void Show(Stage stage, StageScoreData stageScoreData, int index)
    {
        StageReportMenu.Open();
        instance.scoreData = stageScoreData;
        instance.stage = stage;
        instance.UpdateReport();
        string levelText = LocalizationService.GetString("Generic/level");
		// index is zero-based, so 0 is shown as level 1.
		instance.levelTitleText.text = $"{levelText} {index + 1}";
    }
}
