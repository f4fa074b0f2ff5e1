/*
 * Shows one hardcore challenge card. The chapter page creates it, injects Inventory and AllStages,
 * and calls Constructor; Start then writes the saved time, turn counter, level number and lock
 * state. A click calls TryOpen, which opens the score report for an unlocked card. For a locked
 * card, TryOpen looks up the owning chapter and shows a notice only when a clue in that chapter is
 * still missing.
 */
using DG.Tweening;
using System;
using System.Linq;
using JetBrains.Annotations;
using MyGames.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using Renbevan.LocalizationTool;
using static Sirenix.OdinInspector.SdfIconType;
using static MyGames.References.OverAllReferences;
using Random = UnityEngine.Random;
using Zenject;

public class HardcoreStageDisplay : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Image stageThumbnailImage;
    [SerializeField] private Image lockImage;
    [SerializeField] private TextMeshProUGUI turnsText;
    [SerializeField] private TextMeshProUGUI timerText;
    [SerializeField] private TextMeshProUGUI levelNumberText;

    [Inject] private Inventory inventory;
    [Inject] private Setups.Stages.AllStages allStages;

    public HardcoreStage hardcoreStage;
    public HardcoreMode.HardcoreScoreData hardcoreScore;
    public int levelNumber;

    public bool isAvailable;
    
    
    /// <summary>
    /// Only stores values; the texts are written in Start, so Constructor must be called before the
    /// first frame after instantiation.
    /// </summary>
    public void Constructor(
        HardcoreStage hardcoreStage, 
        HardcoreMode.HardcoreScoreData hardcoreScore, 
        int levelNumber,
        Sprite thumbnailSprite,
        bool isAvailable
    )
    {
        this.levelNumber = levelNumber;
        this.isAvailable = isAvailable;
        this.hardcoreStage = hardcoreStage;
        this.hardcoreScore = hardcoreScore;

        stageThumbnailImage.sprite = thumbnailSprite;
    }

    private void Start()
    {
        timerText.text = HardcoreMode.HardcoreStringFormatter.TimeToString(hardcoreScore.time);
        turnsText.text = HardcoreMode.HardcoreStringFormatter.TurnCounterToString(
            hardcoreScore.movesCounter,
            hardcoreStage.challengeData.maxTurns
        );

        // levelNumber arrives 1-based from the chapter page.
        levelNumberText.text = "Level " + levelNumber;

        lockImage.gameObject.SetActive(!isAvailable);
    }

    public bool TryOpen()
    {
        if (isAvailable)
        {
            HardcoreScoreReportMenu.Show
            (
                hardcoreStage,
                hardcoreScore,
                levelNumber
            );

            return true;
        }
        else
        {
            // Finds the chapter whose hardcore list holds a stage with the same build index; LINQ
            // First throws if no chapter matches.
            var ownerChapter = allStages
                .chapters
                .First(chapter => chapter.hardcoreStages.Any(stage => stage.buildIndex == hardcoreStage.buildIndex));

            // A locked card whose chapter already has every clue is locked by hardcore progress
            // instead, and then the click shows nothing and only returns false.
            if (ownerChapter.stages.Any(stage => !stage.GetScoreData(inventory).clueFound))
            {
                SimpleNotificationMenu.Show(LocalizationService.GetString("Hardcore/need all clues"));
            }
            
            return false;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        TryOpen();
    }
}
