/*
 * Shows one regular stage card in a chapter page: the lock icon, a localized level label, the
 * chapter thumbnail, one skull per point of saved score, and a spinning red ring on the card of
 * the last played stage. The chapter page calls Constructor with the unlock result, and clicks
 * open the stage report only for cards that are unlocked and have a stage.
 */
using System;
using JetBrains.Annotations;
using Menus;
using MyGames.Menus;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static DG.Tweening.TweenSettingsExtensions;
using static DG.Tweening.ShortcutExtensions;
using static DG.Tweening.DOTween;
using Ease = DG.Tweening.Ease;
using Random = UnityEngine.Random;

public class StageDisplay : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Image lockImage;
    [SerializeField] private Image thumnailImage;
    [SerializeField] private TextMeshProUGUI levelNumberText;
    [SerializeField] private GameObject[] skulls;

    [Header("Red ring")]
    public Transform redRingTransform;
    /// <summary>
    /// Rotation speed in degrees per second around the Z axis, used in Update.
    /// </summary>
    [SerializeField] private float redRingSpeed = 5;
    
    private Setups.Stages.Stage stage;
    private int levelIndex;
    private int chapterIndex;
    private bool isAvailable;
    private Inventory inventory;

    /// <summary>
    /// stage may be null, and such a card shows no skulls and ignores clicks. lastPlayedStage is
    /// dereferenced here, so it must not be null.
    /// </summary>
    public void Constructor
    (
        [CanBeNull] Setups.Stages.Stage stage,
        Setups.Stages.Chapter chapter,
        Setups.Stages.Stage lastPlayedStage,
        Inventory inventory,
        int chapterIndex,
        int levelIndex,
        bool isAvailable
    )
    {
        this.stage = stage;
        this.chapterIndex = chapterIndex;
        this.levelIndex = levelIndex;
        this.isAvailable = isAvailable;
        this.inventory = inventory;

        if (chapter != null)
        {
            thumnailImage.overrideSprite = chapter.thumbnailImage;
        }

        // Splits the build index into chapter and level indices so the ring appears only on the
        // card at that exact position.
        var lastSceneIndex = SceneBuildIndexUtil.Evaluate(lastPlayedStage.buildIndex);

        redRingTransform.gameObject.SetActive(lastSceneIndex.chapterIndex == chapterIndex &&
                                              lastSceneIndex.levelIndex == levelIndex);
        UpdateUI();
    }

    private void Update()
    {
        if (redRingTransform.gameObject.activeSelf)
        {
            // Transform.Rotate takes degrees, so the default speed of 5 turns the ring 5 degrees
            // each second.
            redRingTransform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * redRingSpeed);
        }
    }

    public void UpdateUI()
    {
        lockImage.gameObject.SetActive(!isAvailable);

        var levelText = Renbevan.LocalizationTool.LocalizationService.GetString("Generic/level");
        // levelIndex is 0-based, so index 0 is shown as level 1.
        levelNumberText.text = string.Format("{0} {1}", levelText, levelIndex + 1);

        for (int i = 0; i < skulls.Length; i++)
        {
            // Shows the first score skulls in order: a score of 2 with three skulls activates
            // skulls 0 and 1 and hides skull 2.
            skulls[i].SetActive(stage != null && i < stage.GetScoreData(inventory).score);
        }
    }
    
    private void OnGameLanguageChange(Renbevan.LocalizationTool.Language language)
    {
        // Rebuilds only the label, because the lock and skulls do not depend on the language.
        var levelText = Renbevan.LocalizationTool.LocalizationService.GetString("Generic/level");
        levelNumberText.text = string.Format("{0} {1}", levelText, levelIndex + 1);
    }

    private void OnEnable()
    {
        Renbevan.LocalizationTool.LocalizationService.instance.OnCurrentLanguageChange += OnGameLanguageChange;
    }

    private void OnDisable()
    {
        Renbevan.LocalizationTool.LocalizationService.instance.OnCurrentLanguageChange -= OnGameLanguageChange;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isAvailable && stage != null)
        {
            StageReportMenu.Show(stage, stage.GetScoreData(inventory), levelIndex);
        }
    }
}
