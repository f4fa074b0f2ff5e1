/*
 * Runs the tutorial level by handing turns, undo and skip to a GameTurnManager that it builds from
 * the scene. Constructor is called on injection: it gathers the scene's turn-rewindable objects
 * and enemies, then injects and initialises the manager. StageCompleted records the finished
 * tutorial in the inventory and returns to the main menu after a delay.
 */
using System;
using System.Linq;
using Extensions;
using Services;
using Sirenix.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Tutorial
{
    /// <summary>
    /// Runs the tutorial level: turns, undo and skip as in a hardcore level, with no limits and no
    /// score. Completing it marks the tutorial done and goes back to the main menu.
    /// </summary>
    public class TutorialGameManager : MonoBehaviour, IGameManager
    {
        public float secondsBeforeLeaving = 2f;

        [Inject] Player player;
        [Inject] Inventory inventory;

        GameTurnManager turnManager;

        public bool isStageCompleted { get; private set; }

        [Inject]
        public void Constructor(DiContainer container)
        {
            // Only active objects present at injection time are collected, so objects that appear
            // later never join the turn manager.
            var components = FindObjectsOfType<MonoBehaviour>();
            turnManager = new GameTurnManager(
                player,
                components.FilterCast<ITurnRewindable>().ToArray(),
                components.FilterCast<IEnemy>().ToArray());
            container.Inject(turnManager);

            turnManager.Initialize();
        }

        public void StageCompleted()
        {
            // This guard against repeat calls means the inventory flag is set and the timer
            // started only once.
            if (isStageCompleted)
                return;

            isStageCompleted = true;
            inventory.tutorialGameMechanics = true;
            Observable.Timer(TimeSpan.FromSeconds(secondsBeforeLeaving))
                .Subscribe(_ => ContinueToMainMenu())
                .AddTo(this);
        }

        public void SaveTurn() => turnManager.SaveTurn();

        public void UndoLastTurn() => turnManager.UndoLastTurn();

        public bool SkipEnemiesTurn() => turnManager.SkipEnemiesTurn();

        public bool CanSkipTurn() => turnManager.CanSkipTurn();

        /// <summary>
        /// Loads the main menu directly, without recording a reason in QuitToMainMenuService.
        /// </summary>
        public void QuitToMainMenu() => SceneLoader.LoadScene(QuitToMainMenuService.MAIN_MENU_BUILD_INDEX);

        public void Restart() => SceneLoader.LoadScene(SceneManager.GetActiveScene().buildIndex);

        public void ContinueToMainMenu() => SceneLoader.LoadScene(QuitToMainMenuService.MAIN_MENU_BUILD_INDEX);
    }
}
