/*
 * Builds one chapter page of the stage-selection menu. Constructor clears old stage cards, lights
 * the matching pagination marker and fills the title and clue counts. It then creates one regular
 * and one hardcore stage card per level slot, deciding from inventory progress which ones are
 * unlocked. Start wires the clue and hardcore-toggle buttons and subscribes to the hardcore-mode
 * signal, so every page switches its animator state and knob sprite together; the mode flag is
 * static and therefore shared by all pages. The owning menu drives the enter and exit animations,
 * and language events refresh the title texts while the page is enabled.
 */
using System;
using System.Linq;
using AudioSystem;
using DG.Tweening;
using MyGames.Menus;
using Menus.MainMenu.Clues;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Button = UnityEngine.UI.Button;

public class ChapterDisplay : MonoBehaviour
{
    [Header("Tigle")] [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI preTitleText;
    [Title("HistoryMode")] [SerializeField] private Transform stageDisplaysContainer;
    [SerializeField] private StageDisplay stageDisplayPrefab;

    [Header("Clues")] [SerializeField] private TextMeshProUGUI cluesFoundText;
    [SerializeField] private TextMeshProUGUI totalCluesText;
    [SerializeField] private Transform paginationTransform;

    [Header("Others")] [SerializeField] private Button showCluesButton;

    [Title("HardcoreMode")] [Space]
    [SerializeField] private Button toggleHardcoreModeButton;

    [SerializeField] private Image toggleHardcoreKnobImage;

    [SerializeField] private Sprite hardcoreModeEnabledKnobSprite;
    [SerializeField] private Sprite hardcoreModeDisabledKnobSprite;

    [Header("Sounds")] [SerializeField] private AudioSource audioSource;
    [SerializeField] private Audio hardcoreModeOnClip;
    [SerializeField] private Audio hardcoreModeOffClip;

    [Header("Stage Display")] [SerializeField]
    private Transform hardcoreStageDisplayContainer;

    [SerializeField] private HardcoreStageDisplay hardcoreStageDisplayPrefab;

    /// <summary>
    /// Signal shared with the menu and the other pages; firing it lets every subscribed page update
    /// its mode.
    /// </summary>
    [Inject] private HardcoreModeChangedSignal hardcoreModeChanged;
    [Inject] private ClueNotification clueNotification;
    [Inject] private DiContainer container;

    public StageDisplay[] stageDisplays { get; private set; }
    public HardcoreStageDisplay[] hardcoreStageDisplays { get; private set; }

    public Setups.Stages.Chapter chapter { get; private set; }
    /// <summary>
    /// Static, so all pages share one value, and _SetGameMode on any page overwrites it for all of
    /// them.
    /// </summary>
    public static bool isHardcoreModeEnabled { get; private set; }

    private Animator anim;
    private Inventory inventory;

    private void Awake()
    {
        // Unity calls Awake during Instantiate for an active prefab, so anim is ready before the
        // menu calls Constructor or SetHardcoreMode on a fresh page.
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Must run before Start, which reads chapter.index. chapterIndex selects the pagination marker
    /// and is passed to each stage card, and lastFinalizedStage is the unlock frontier for regular
    /// stages.
    /// </summary>
    public void Constructor
    (
        Setups.Stages.Chapter chapter,
        Inventory inventory,
        int chapterIndex,
        Setups.Stages.Stage lastFinalizedStage
    )
    {
        this.chapter = chapter;
        name = chapter.name;
        this.inventory = inventory;

        ClearChilds();

        // Only the child at chapterIndex is switched on; children without the pagination component
        // are skipped.
        for (int i = 0; i < paginationTransform.childCount; i++)
        {
            var pg = paginationTransform.GetChild(i).GetComponent<PaginationShit>();
            if (pg)
            {
                pg.isOn = i == chapterIndex;
            }
        }

        titleText.text = chapter.title;
        preTitleText.text = chapter.indexName;

        // Hardcore stages stay locked until every regular stage of this chapter has its clue
        // found.
        var hasAllCluesInChapter = chapter.stages.All(stage => stage.GetScoreData(inventory).clueFound);

        // LastOrDefault takes the completed hardcore stage that comes latest in list order, and
        // gives null when none is completed.
        var lastCompletedHardcoreStage = chapter
            .hardcoreStages
            .LastOrDefault(stage => stage.IsCompleted(inventory));

        // One slot per level; the loop indexes chapter.stages and chapter.hardcoreStages up to
        // this count, so both need at least LEVELS_PER_CHAPTER entries.
        stageDisplays = new StageDisplay[SceneBuildIndexUtil.LEVELS_PER_CHAPTER];
        hardcoreStageDisplays = new HardcoreStageDisplay[SceneBuildIndexUtil.LEVELS_PER_CHAPTER];

        for (int i = 0; i < SceneBuildIndexUtil.LEVELS_PER_CHAPTER; i++)
        {
            var instance = stageDisplays[i] = Instantiate
            (
                stageDisplayPrefab,
                stageDisplaysContainer,
                false
            );

            var hardcoreStageDisplay = hardcoreStageDisplays[i] = Instantiate
            (
                hardcoreStageDisplayPrefab,
                hardcoreStageDisplayContainer,
                false
            );

            // Plain Instantiate does not run Zenject injection, so the [Inject] fields on the new
            // cards are filled here, before their Start or click handlers read them.
            container.Inject(instance);
            container.Inject(hardcoreStageDisplay);

            var stage = chapter.stages[i];
            var hardcoreStage = chapter.hardcoreStages[i];

            // A regular stage is unlocked when it exists and its build index does not pass the
            // frontier; with no frontier, every existing stage is open. Example: a frontier at
            // build index 12 unlocks stages 10, 11 and 12 and locks 13.
            var isAvailable = stage != null &&
                              (
                                  lastFinalizedStage == null ||
                                  stage.buildIndex <= lastFinalizedStage.buildIndex
                              );

            // The first hardcore slot opens as soon as all clues are found; later slots open only
            // up to one build index past the last completed hardcore stage. Example: a last
            // completed stage at 40 unlocks 41 and keeps 42 locked.
            var isHardcoreStageAvailable = hasAllCluesInChapter && 
                                           (
                                               i == 0 ||
                                               (
                                                   lastCompletedHardcoreStage != null &&
                                                   hardcoreStage.buildIndex <= lastCompletedHardcoreStage.buildIndex + 1
                                               )
                                           );

            // Without saved score data, the card shows a placeholder built from the stage's build
            // index, zero, and the challenge's full time limit as a TimeSpan.
            var data = hardcoreStage.GetScoreData(inventory) ?? new HardcoreMode.HardcoreScoreData
            (
                hardcoreStage.buildIndex,
                0,
                TimeSpan.FromSeconds(hardcoreStage.challengeData.maxTimeInSeconds)
            );

            instance.Constructor
            (
                stage,
                chapter,
                lastFinalizedStage,
                inventory,
                chapterIndex,
                i,
                isAvailable
            );

            // i + 1 gives the hardcore card a 1-based level number.
            hardcoreStageDisplay.Constructor
            (
                hardcoreStage,
                data,
                i + 1,
                chapter.thumbnailImage,
                isHardcoreStageAvailable
            );
        }

        // Both counts are padded to two digits, so 3 clues found out of 10 stages read as 03 and
        // /10.
        cluesFoundText.text = chapter.stages.Count(s => s.GetScoreData(inventory).clueFound).ToString("00");
        totalCluesText.text = "/" + chapter.stages.Length.ToString("00");
    }

    private void Start()
    {
        showCluesButton.onClick.AddListener(ShowClues);
        toggleHardcoreModeButton.onClick.AddListener(ToggleHarcoreModePressed);

        // Keeps this page in step whenever the menu or another page fires the mode signal.
        hardcoreModeChanged.AsObservable
            .Subscribe(_SetGameMode)
            .AddTo(this);

        // Shows the clue notice state for this chapter; the dismiss handler below re-evaluates it.
        anim.SetBool("hasClue", clueNotification.HasNotificationFor(chapter.index));

        clueNotification
            .OnNotificationDismissObservable
            .Subscribe(ClueNotification_OnNotificationDismiss)
            .AddTo(this);
    }

    /// <summary>
    /// Re-checks only this page's own chapter, whichever chapter index was dismissed, so every page
    /// stays correct after any dismissal.
    /// </summary>
    private void ClueNotification_OnNotificationDismiss(int chapterIndex)
    {
        anim.SetBool("hasClue", clueNotification.HasNotificationFor(chapter.index));
    }

    private void ClearChilds()
    {
        // Walks children from last to first so the indices stay valid when DestroyImmediate
        // removes them at once; in play mode, Destroy defers removal to the end of the frame.
        void RemoveChilds(Transform container)
        {
            for (int i = container.childCount - 1; i >= 0; i--)
            {
                if (Application.isPlaying)
                {
                    Destroy(container.GetChild(i).gameObject);
                }
                else
                {
                    DestroyImmediate(container.GetChild(i).gameObject);
                }
            }
        }

        RemoveChilds(stageDisplaysContainer);
        RemoveChilds(hardcoreStageDisplayContainer);
    }

    /// <summary>
    /// Switches to the opposite of the current static flag and plays the matching sound.
    /// </summary>
    private void ToggleHarcoreModePressed()
    {
        if (isHardcoreModeEnabled)
        {
            SetHistoryMode();
            hardcoreModeOffClip.Play(audioSource);
        }
        else
        {
            SetHardcoreMode();
            hardcoreModeOnClip.Play(audioSource);
        }
    }

    /// <summary>
    /// Fires the signal for the other subscribers and also applies the mode directly, so a page
    /// whose Start has not yet subscribed still updates.
    /// </summary>
    public void SetHistoryMode()
    {
        hardcoreModeChanged.Fire(false);
        _SetGameMode(false);
    }

    public void SetHardcoreMode()
    {
        hardcoreModeChanged.Fire(true);
        _SetGameMode(true);
    }

    private void _SetGameMode(bool isHardcore)
    {
        anim.SetBool("isOnHardcoreMode", isHardcore);

        isHardcoreModeEnabled = isHardcore;
        toggleHardcoreKnobImage.sprite = isHardcore
            ? hardcoreModeEnabledKnobSprite
            : hardcoreModeDisabledKnobSprite;
    }

    /// <summary>
    /// Does nothing while no stage in the chapter has its clue found; otherwise it opens the clue
    /// menu and clears this chapter's notice.
    /// </summary>
    public void ShowClues()
    {
        var hasCluesInside = chapter.stages.Any(stage => stage.GetScoreData(inventory).clueFound);

        if (!hasCluesInside)
            return;

        ChapterCluesFoundMenu.Show(chapter, inventory);
        clueNotification.DismissNotificationFor(chapter.index);
    }

    public void RunEnterAnimation()
    {
        ResetAnimTriggers();

        anim.SetTrigger("onEnter");
    }

    public void RunExitAnimation()
    {
        ResetAnimTriggers();

        anim.SetTrigger("onExit");
    }

    /// <summary>
    /// Clears both triggers first so a pending opposite trigger cannot fire after the requested
    /// one.
    /// </summary>
    private void ResetAnimTriggers()
    {
        anim.ResetTrigger("onEnter");
        anim.ResetTrigger("onExit");
    }

    /// <summary>
    /// Reads chapter, so it relies on Constructor having already run on this page.
    /// </summary>
    private void OnGameLanguageChange(Renbevan.LocalizationTool.Language language)
    {
        preTitleText.text = chapter.indexName;
        titleText.text = chapter.title;
    }

    private void OnEnable()
    {
        // Subscribed only while enabled; OnDisable removes the handler so disabled or destroyed
        // pages receive no language events.
        Renbevan.LocalizationTool.LocalizationService.instance.OnCurrentLanguageChange += OnGameLanguageChange;
    }

    private void OnDisable()
    {
        Renbevan.LocalizationTool.LocalizationService.instance.OnCurrentLanguageChange -= OnGameLanguageChange;
    }
}
