/*
 * Runs the stage-selection menu as a stack of chapter pages. Show records the page and game mode
 * to open with; Start then rebuilds the pages, applies and broadcasts the mode, and either jumps
 * to the requested page or reveals the pages one after another. Pages are listed in chapter order,
 * and chapter 0 is drawn on top. Paging forward plays exit animations on the pages being passed,
 * while paging back replays their enter animations. Vertical swipes from touch or mouse move
 * between pages and wrap at both ends, and switching to hardcore on a chapter with missing clues
 * shows a notice.
 */
#pragma warning disable CS0219

using AudioSystem;
using DG.Tweening;
using Menus;
using Renbevan.LocalizationTool;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MyGames.Menus;
using Setups.Stages;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Sirenix.Utilities;
using static DG.Tweening.TweenSettingsExtensions;
using static DG.Tweening.ShortcutExtensions;
using Button = UnityEngine.UI.Button;

using Ease = DG.Tweening.Ease;
using Linear = DG.Tweening.Core.Easing.Linear;

using Zenject;

public class StagesMenu : Menu<StagesMenu>
{
#region Variables
    [Header("Chapter display")]
    [SerializeField] private ChapterDisplay chapterDisplayPrefab;
    [SerializeField] private Transform chapterDisplayContainer;

    [Header("Sound effects")]
    [SerializeField] private AudioGroup nextPageSound;

    [Header("Actions")]
    [SerializeField] private Button closeButton;

    /// <summary>
    /// Index into instantiatedChapters of the page currently showing.
    /// </summary>
    public int currentPage;
    /// <summary>
    /// Start of the current swipe in viewport coordinates, which run from 0 to 1 on each axis.
    /// </summary>
    private Vector2 init;
    /// <summary>
    /// Page to open on; -1 means no page was requested, and Start then plays the staggered reveal
    /// instead.
    /// </summary>
    public int initialPage = -1;
    public GameMode initialGameMode;

    [Inject] private Setups.Stages.AllStages allStages;
    [Inject] private DiContainer container;
    [Inject] private Inventory inventory;
    [Inject] private HardcoreModeChangedSignal hardcoreModeChanged;

    /// <summary>
    /// Filled in chapter order by InstantiateChapters, so index i holds chapter i.
    /// </summary>
    public List<ChapterDisplay> instantiatedChapters = new List<ChapterDisplay>();
#endregion

#region Unity Methods
    private IEnumerator Start()
    {
        // Removes every ChapterDisplay already under the menu, inactive ones included, before
        // building fresh pages.
        GetComponentsInChildren<ChapterDisplay>(true).ForEach(cd => Destroy(cd.gameObject));

        closeButton.onClick.AddListener(Close);

        var closeButtonCanvasGroup = closeButton.GetComponent<CanvasGroup>();
        closeButtonCanvasGroup.alpha = 0;
        // The close button fades in over 0.25 s after a 0.25 s delay.
        closeButtonCanvasGroup.DOFade(1, 0.25f).SetDelay(0.25f);
        
        InstantiateChapters();

        // Broadcasts the starting mode to every page; the requested mode is then reset to History
        // once it has been applied.
        hardcoreModeChanged.Fire(initialGameMode == GameMode.Hardcore);
        initialGameMode = GameMode.History;
        
        // Reacts to a later switch to hardcore only while the current page's chapter has a stage
        // without its clue found; switching back to history lets nothing through.
        hardcoreModeChanged
            .AsObservable
            .Where
            (
                isHardcoreMode => 
                    isHardcoreMode && 
                    instantiatedChapters[currentPage].chapter.stages.Any(stage => !stage.GetScoreData(inventory).clueFound)
            )
            .Subscribe
            (_ =>
            {
                SimpleNotificationMenu.Show
                (
                    Renbevan.LocalizationTool.LocalizationService.GetString("Hardcore/need all clues")
                );
            })
            .AddTo(this);

        if (initialPage >= 0)
        {
            // Starting from currentPage, TabWithAnim plays exit animations on the pages before the
            // requested one.
            TabWithAnim(initialPage);
            
            initialPage = -1;
        }
        else
        {
            instantiatedChapters.ForEach(c => c.gameObject.SetActive(false));

            var count = 0;

            // Reveals pages from the last chapter to the first with growing waits. With four pages
            // the waits are 0, 0.05, 0.10 and 0.15 s, so the pages appear at 0, 0.05, 0.15 and
            // 0.30 s.
            for (int i = instantiatedChapters.Count - 1; i >= 0; i--)
            {
                yield return new WaitForSeconds(count * 0.05f);
                instantiatedChapters[i].gameObject.SetActive(true);
                instantiatedChapters[i].RunEnterAnimation();

                count++;
            }
        }
    }

    public override void MyUpdate()
    {
        // Touch input takes priority, and the mouse is used only when no finger is down. Began
        // stores the start in viewport space, while Ended passes the raw screen position, which
        // CalculateSwype converts itself.
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    init = Camera.main.ScreenToViewportPoint(touch.position);
                    break;

                case TouchPhase.Ended:
                    CalculateSwype(touch.position);
                    break;
            }
        }
        else
        {

            if (Input.GetMouseButtonDown(0))
            {
                init = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0))
            {
                CalculateSwype(Input.mousePosition);
            }
        }
    }
#endregion

    /// <summary>
    /// Start reads these two fields, so they are set on the instance right after Open.
    /// </summary>
    public static void Show(int initialPage, GameMode gameMode)
    {
        Open();
        instance.initialPage = initialPage;
        instance.initialGameMode = gameMode;
    }

    public static void Hide()
    {
        Close();
    }
    
    protected override void RunCloseAnimation(System.Action onCompleted)
    {
        enabled = false;

        closeButton.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
        instantiatedChapters.ForEach(c => c.RunExitAnimation());

        // onCompleted runs one second later; AddTo ties the timer to this component, so it is
        // disposed if the menu is destroyed first.
        Observable
            .Timer(System.TimeSpan.FromSeconds(1))
            .Subscribe(_ =>
            {
                if (onCompleted != null)
                {
                    onCompleted();
                }
            })
            .AddTo(this);
    }

    #region Private Methods

    // -----------------  SWYPER SYSTEM ------------------ 
    /// <summary>
    /// Calculates the swype positon in diagonal.
    /// USE NORMAL COORDINATES, NOT VIEW-PORT
    /// </summary>
    /// <param name="endPoint">the last touch point as registered</param>
    private void CalculateSwype(Vector2 endPoint)
    {
        // Ignores the swipe while the stored start is exactly (0, 0), which is also its value
        // before any press.
        if (init == Vector2.zero)
        {
            return;
        }

        var endPointInCameraCoordinates = Camera.main.ScreenToViewportPoint(endPoint);

        // Distance is in viewport units, so 0.2 means a fifth of the screen. Example: a start of
        // (0.5, 0.3) and an end of (0.5, 0.6) give 0.3 upward, so NextTab runs; a swipe of that
        // length whose y is not above zero goes to PreviousTab.
        var swypeDistance = Vector2.Distance(init, endPointInCameraCoordinates);
        var swype = (Vector2)endPointInCameraCoordinates - init;
        var goToNextPage = swypeDistance >= 0.2f;
        var goUp = swype.y > 0;
        if (goToNextPage)
        {
            if (goUp)
            {
                NextTab();
            }
            else
            {
                PreviousTab();
            }
        }

    }

    private void InstantiateChapters()
    {
        // Flattens every chapter's stages into one build-index order to find the unlock frontier:
        // the first stage not completed, or the last stage once all are completed.
        var orderedStages = 
            allStages
            .chapters
            .SelectMany(c => c.stages)
            .OrderBy(s => s.buildIndex).ToArray();

        var lastFinalizedStage = orderedStages.FirstOrDefault(stage => !stage.IsCompleted(inventory)) ?? orderedStages.Last();

        // Builds from the last chapter to the first, so chapter 0 ends up as the last sibling and
        // is drawn on top; the Reverse below restores chapter order in the list.
        for (int i = allStages.chapters.Length - 1; i >= 0; i--)
        {
            var chapterDisplay = Instantiate(chapterDisplayPrefab, chapterDisplayContainer, false);
            // ChapterDisplay.Constructor uses its injected container to inject its stage cards, so
            // injection must come first.
            container.Inject(chapterDisplay);

            instantiatedChapters.Add(chapterDisplay);

            chapterDisplay.Constructor
            (
                allStages.chapters[i],
                inventory,
                i,
                lastFinalizedStage
            );
        }

        instantiatedChapters.Reverse();
        
        // Applies the mode to each page directly, since their Start has not run yet and they are
        // not yet subscribed to the signal.
        instantiatedChapters
            .ForEach
            (
                display =>
                {
                    if (initialGameMode == GameMode.Hardcore)
                    {
                        display.SetHardcoreMode();
                    }
                    else
                    {
                        display.SetHistoryMode();
                    }
                }
            );
    }

    [ButtonGroup("tabs")]
    private void NextTab()
    {
        var next = currentPage + 1;

        // Wraps from the last page back to page 0.
        if (next >= instantiatedChapters.Count)
        {
            next = 0;
        }

        TabWithAnim(next);
    }

    [ButtonGroup("tabs")]
    private void PreviousTab()
    {
        var next = currentPage - 1;

        // Wraps from page 0 to the last page.
        if (next < 0)
        {
            next = instantiatedChapters.Count - 1;
        }

        TabWithAnim(next);
    }

    /// <summary>
    /// Only the pages between the two indices change state. Going forward from 1 to 3 exits pages 1
    /// and 2, and going back from 3 to 0 replays the enter animation on pages 0, 1 and 2. Targeting
    /// the current page animates nothing but still plays the sound.
    /// </summary>
    private void TabWithAnim(int targetPage)
    {
        if (targetPage > currentPage)
        {
            instantiatedChapters.Skip(currentPage).Take(targetPage - currentPage).ForEach(c => c.RunExitAnimation());
        }
        else
        {
            instantiatedChapters.Skip(targetPage).Take(currentPage - targetPage).ForEach(c => c.RunEnterAnimation());
        }

        currentPage = targetPage;

        nextPageSound.Play();
    }
    
    #endregion
}
