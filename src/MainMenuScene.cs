/*
 * Drives the main menu. Picking a stage button highlights it and records a build index. The load
 * button starts that scene only while a stage is picked and the inventory has life left. A second
 * button pages through the stage lists, and the backgrounds crossfade at random every eight
 * seconds. All wiring happens in Start, and the Rx subscriptions are tied to this component, so
 * they end when it is destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using Zenject;
using Random = UnityEngine.Random;

public class MainMenuScene : MonoBehaviour
{
    [SerializeField] private Button[] scenesAvailableButtons;
    [SerializeField] private Button loadSceneButton;
    [Space]
    [SerializeField] private GameObject[] stagesList;
    [SerializeField] private Button nextStageListButton;
    [Space]
    [SerializeField] private GameObject[] backgrounds;

    /// <summary>
    /// -1 means no stage has been picked yet, which keeps the load button disabled.
    /// </summary>
    private int sceneToLoad = -1;
    
    private int stageIndex = 0;

    private GameObject curBG;

    [Inject] private IInventory inventory;
    
    void Start()
    {
        foreach (var c in scenesAvailableButtons)
            c.GetComponent<Image>().color = Color.clear;
        
        for (var i = 0; i < scenesAvailableButtons.Length; i++)
        {
            // Copies the loop variable so each listener keeps its own index instead of sharing the
            // loop's final value.
            var i2 = i;
            var curButton = scenesAvailableButtons[i];
            curButton.onClick.AddListener(() =>
            {
                foreach (var b in scenesAvailableButtons)
                    b.GetComponent<Image>().color = b == curButton ? Color.white : Color.clear;

                // Button i maps to build index i + FIRST_STORY_INDEX, so the third button (i = 2)
                // selects FIRST_STORY_INDEX + 2.
                sceneToLoad = i2 + SceneBuildIndexUtil.FIRST_STORY_INDEX;
            });
        }

        loadSceneButton.onClick.AddListener(() =>
        {
            LoadScene(sceneToLoad);
        });

        // Recomputes interactable whenever life emits or sceneToLoad changes.
        // ObserveEveryValueChanged checks the plain field each frame, because changing it raises
        // no event.
        Observable.Merge(inventory.LifeAsObservable().AsUnitObservable(), this.ObserveEveryValueChanged(_ => sceneToLoad).AsUnitObservable())
            .Subscribe(_ =>
            {
                loadSceneButton.interactable = sceneToLoad >= 0 && inventory.life > 0;
            }).AddTo(this);

        nextStageListButton.onClick.AddListener(() =>
        {
            // Wraps to the first list after the last one, and only the list at stageIndex stays
            // active.
            if (++stageIndex >= stagesList.Length)
                stageIndex = 0;

            for (var i = 0; i < stagesList.Length; i++)
                stagesList[i].gameObject.SetActive(i == stageIndex);
        });

        Observable.Interval(TimeSpan.FromSeconds(8))
            .Subscribe(_ =>
            {
                // On the first tick, backgrounds[0] is treated as the visible background.
                if (curBG == null)
                    curBG = backgrounds[0];
                
                // Leaving out the current background makes the image change on every tick; the old
                // and new images then fade at the same time over 2 seconds.
                var next = GetRandom(backgrounds.Where(b => b != curBG).ToArray());
                var curImage = curBG.GetComponent<Image>();
                var nextImage = next.GetComponent<Image>();
                curImage.DOFade(0, 2);
                
                nextImage.DOFade(1, 2);
                curBG = next;
            }).AddTo(this);
    }
    
    public void LoadScene(int sceneIndex)
    {
        SceneLoader.LoadScene(sceneIndex);
    }
    
    private GameObject GetRandom(GameObject[] gameObjects)
    {
        return gameObjects[Random.Range(0, gameObjects.Length)];
    }
}
