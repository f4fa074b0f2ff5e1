/*
 * Drives the main menu screen. After injection it finds the first incomplete stage and shows its
 * chapter, stage and thumbnail. Start wires the buttons, subscribes to signals, restores volume
 * and reacts to how the player last left a stage. Stage numbers are kept in fields so the label
 * can be rebuilt when the language changes, a handler subscribed only while the object is enabled.
 * Daily reward state sets the reward button's animator at Start and after each reward is given,
 * until OnDestroy unsubscribes.
 */
using UnityEngine;
using Zenject;
using System;
using UnityEngine.UI;
using TMPro;
using Setups.Stages;
using Sirenix.OdinInspector;
using Renbevan.LocalizationTool;
using Menus.MainMenu;
using UniRx;
using System.Linq;
using DG.Tweening;

public class MainMenu : Menu<MainMenu> {
	[System.Serializable]
	public class NavigationButtonList : global::NavigationButtonList<MainMenu>
	{
		public NavigationButtonEntry storyMode;
		public NavigationButtonEntry creationMode;
		public NavigationButtonEntry openStore;
		public NavigationButtonEntry lifeProduction;
		public NavigationButtonEntry dailyReward;
		public NavigationButtonEntry settings;
		public NavigationButtonEntry profile;	

		/// <summary>
		/// Builds a new array on each access, in the fixed order story mode, creation mode, store,
		/// life production, daily reward, settings, profile.
		/// </summary>
		public override NavigationButtonEntry[] entries => new [] { storyMode , creationMode, openStore, lifeProduction, dailyReward ,settings, profile};
	}
	public enum CurrentMenu
	{
		NewsAndGameModes, StageList
	}

	[Title("Navigation"), SerializeField] Button storyModeButton;
	[SerializeField] Button openAccountButton;
	public NavigationButtonList navigationButtons;

	[Title("Actions"), SerializeField] Button openDailyRewardButton;
	[SerializeField] Button openStoreButton;
	[SerializeField] Button openLifeProductionButton;
	
	[Title("Coming Soon"), SerializeField] Button creationModeButton;
	[SerializeField] CanvasGroup creationModeSomingSoonImageCanvasGroup;

	[Title("NavBar Actions"), SerializeField] Button facebookLoginButton;
	[SerializeField] Button settingsButton;
	
	[Title("Audios"), SerializeField]
	private AudioSystem.AudioGroup rewardNotAvailableSound;

    [Title("Localization")]
    [SerializeField] LocalizedString chaptString;
    [SerializeField] LocalizedString levelString;

	[SerializeField, Space]
	private ParticleSystem coinParticleSystem;
	
	[SerializeField]
	private GameObject bloodCanvasGameObject;

	/// <summary>
	/// Lives and currencies informations
	/// </summary>
	[Inject] LifeProductionSystem  lifeProductionSystem;
	[Inject] LifeProduction        lifeProduction;
	[Inject] DailyRewardSystem     dailyRewardSystem;
	[Inject] AllStages             allStages;
	[Inject] Inventory             inventory; 

	[Inject] HardcoreModeChangedSignal hardcoreModeChanged;
	[Inject] MenuStateChangedSignal    menuStateChanged;
	[Inject] SdkIntegration.Analytics.IAnalytics analytics;
    [Inject] Services.QuitToMainMenuService quitToMainMenuService;

	TutorialMainMenu tutorialMainMenu;
	
	public TextMeshProUGUI currentStageText;
	[SerializeField] Image currentStageImage;
	/// <summary>
	/// One-based numbers of the stage shown in the label; set by Constructor and reused by
	/// OnCurrentLanguageChange.
	/// </summary>
	int currentStage, currentChapter;
	
	public CurrentMenu currentMenu;
    public static CurrentMenu initialMenu = CurrentMenu.NewsAndGameModes;

	/// <summary>
	/// Scans chapters in order and, within each, stages in order, stopping at the first stage not
	/// completed in inventory, so it needs the injected inventory field already set. For example,
	/// if chapter 0 is all done and chapters[1].stages[3] is the first incomplete one, the label
	/// reads chapter 2 / level 4 and the fields hold 2 and 4.
	/// </summary>
	[Inject]
	public void Constructor(AllStages allStages)
	{
		for (int i = 0; i < allStages.chapters.Length; i++)
		{
			for (int j=0;j< allStages.chapters[i].stages.Length;j++)
			{
				if(!allStages.chapters[i].stages[j].IsCompleted(inventory)){
					currentStage   = j+1;
					currentChapter  = i+1;
					currentStageText.text = $"{chaptString} {i + 1} / {levelString} {j+1}";
					currentStageImage.sprite = allStages.chapters[i].thumbnailImage;
					return;
				}
			}
		}

		// Reached only when every stage is completed; the label then shows the last chapter with a
		// fixed stage 8, stored as above for the language-change handler.
		Chapter chapter = allStages.chapters.Last();
		currentChapter = chapter.index + 1;
		currentStage = SceneBuildIndexUtil.LEVELS_PER_CHAPTER;
		currentStageText.text = $"{chaptString} {chapter.index + 1} / {levelString} {SceneBuildIndexUtil.LEVELS_PER_CHAPTER}";
		currentStageImage.sprite = chapter.thumbnailImage;
	}

	void Start () {
		CanvasGroup bloodCanvas = bloodCanvasGameObject.GetComponent<CanvasGroup>();

		bloodCanvas.alpha = 0;
		
		// When the signal carries a StagesMenu with a false second item, hardcore mode is switched
		// off, which fades the blood overlay out through the subscription below.
		this.menuStateChanged
			.AsObservable
			.Where(tuple => !tuple.Item2 && tuple.Item1 is StagesMenu)
			.Subscribe(_ =>
			{
				hardcoreModeChanged.Fire(false);
			})
			.AddTo(this);
		
		hardcoreModeChanged.AsObservable.Subscribe(isHardcoreMode =>
		{
			// Fades the overlay to fully shown or hidden over 3 seconds; it starts hidden because
			// alpha was set to 0 above.
			bloodCanvas.DOFade(isHardcoreMode ? 1 : 0, 3);
		}).AddTo(this);
		
		NPBinding.Utility.RateMyApp.AskForReview();

		// A missing key reads as 1, so volume defaults to full.
		AudioListener.volume = PlayerPrefs.GetInt("game volume", 1);
		
		Open();
		tutorialMainMenu = FindObjectOfType<TutorialMainMenu>();

        // After a Continue, the stage list opens on the chapter of the build index right after the
        // last played one, in the same game mode.
        if (quitToMainMenuService.lastQuitReason == Services.QuitReason.Continue)
        {
            var nextIndex = quitToMainMenuService.lastBuildIndex + 1;
            var chapterIndex = SceneBuildIndexUtil.GetChapterIndex(nextIndex);

            StagesMenu.Show(chapterIndex, quitToMainMenuService.lastGameMode);
        }
        else if (quitToMainMenuService.lastQuitReason == Services.QuitReason.Quit && !inventory.hasInfiniteLives && inventory.life <= 2)
        {
            // Offered only after a plain quit with finite lives at 2 or fewer.
            PremiumPackBannerMenu.Show();
        }

		creationModeSomingSoonImageCanvasGroup.alpha = 0;

        // Sets the reward button animation now and again after each reward is given.
        CheckDailyRewardChestAnimation();
        dailyRewardSystem.OnGiveReward += CheckDailyRewardChestAnimation;
        
        // Setup buttons
		openStoreButton.onClick.AddListener(SimpleMenu<StoreMenu>.Show);
		storyModeButton.onClick.AddListener(OpenStoryMode);
		
		facebookLoginButton.onClick.AddListener(SimpleMenu<FacebookConnectMenu>.Show);
		settingsButton.onClick.AddListener(SimpleMenu<SettingsMenu>.Show);
		
		creationModeButton.onClick.AddListener(OpenCreationMode);
		openLifeProductionButton.onClick.AddListener(LifeProductionButtonInteracted);

        openDailyRewardButton.onClick.AddListener(() =>
        {
			if (dailyRewardSystem.HaveReward())
			{
				DailyRewardMenu.Show();
			}
			else
			{
				this.rewardNotAvailableSound.Play();
			}
        });
		
		// Lives are reported as the text infinite when unlimited, otherwise as the count.
		analytics.SetUserProperty("preferences_game_volume", PlayerPrefs.GetInt("game volume", 1).ToString());
		analytics.SetUserProperty("inventory_coins", inventory.money.ToString());
		analytics.SetUserProperty("inventory_lifes", inventory.hasInfiniteLives ? "infinite" : inventory.life.ToString());
		analytics.SetUserProperty("inventory_bullets", inventory.bullets.ToString());
	}

	void OnEnable()
	{
		LocalizationService.instance.OnCurrentLanguageChange += OnCurrentLanguageChange;
	}

	void OnDisable()
	{
		LocalizationService.instance.OnCurrentLanguageChange -= OnCurrentLanguageChange;
	}

	/// <summary>
	/// Rebuilds the label from the stored one-based numbers instead of rescanning stages.
	/// </summary>
	private void OnCurrentLanguageChange(Language obj)
	{
		currentStageText.text = $"{chaptString} {currentChapter} / {levelString} {currentStage}";
	}

	void LoadTutorialScene () {
		SceneLoader.LoadScene (68);
	}

    #region Actions
	[Button(ButtonSizes.Small)]
	void OpenCreationMode () {
		// Shows the coming soon image for about 2.2 seconds: 0.3 s fade in, 1 s hold, 0.9 s fade
		// out.
		DOTween.Sequence().Append(this.creationModeSomingSoonImageCanvasGroup.DOFade(1.0f, 0.3f)).AppendInterval(1.0f).Append(this.creationModeSomingSoonImageCanvasGroup.DOFade(0.0f, 0.9f));
	}

	void OpenStoryMode () {
		// The tutorial scene loads only while the game mechanics tutorial is not done and the
		// TutorialMainMenu found in Start does not skip it; otherwise the stage list opens at
		// chapter 0 in story mode.
		if (inventory.tutorialGameMechanics == false && !this.tutorialMainMenu.skipMenuTutorial ) {
			LoadTutorialScene ();
		}
		else {
			StagesMenu.Show (0, GameMode.History);
		}
	}

	protected override void OnDestroy()
    {
        base.OnDestroy();
        
        dailyRewardSystem.OnGiveReward -= CheckDailyRewardChestAnimation;
    }

    public void CheckDailyRewardChestAnimation()
    {
        // Normal when a reward is available, Disabled otherwise; these names must match the
        // animator's trigger parameters.
        openDailyRewardButton.animator.SetTrigger(dailyRewardSystem.HaveReward() ? "Normal" : "Disabled");
    }

	void LifeProductionButtonInteracted()
	{
		// No production starts one, finished production is collected, and production still running
		// opens the life production menu.
		if(!lifeProduction.isProducing) {
			lifeProductionSystem.BeginLifeProduction ();
		}
		else {
			if(lifeProduction.isProductionFinalized) {
				lifeProductionSystem.FinalizeLifeProduction ();
			}
			else {
				LifeProductionMenu.Show();
			}
		}
	}

	public void PlayParticles ()
	{
		coinParticleSystem.Play ();
	}
	
	public override void OnBackPressed()
	{
		// Quits the application only when the player answers yes.
		string exitMessage = LocalizationService.GetString("YesNo Dialog/exit level");
		YesNoDialogMenu.Show(exitMessage, (bool val) =>
		{
			if (val)
				Application.Quit();
		});
	}
    #endregion

}
