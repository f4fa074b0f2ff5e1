using System;
using System.Linq;
using Extensions;
using Sirenix.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Tutorial
{
    /// <summary>
    /// Runs the tutorial level: turns, undo and skip as in a hardcore level, with no limits and no
    /// score. Completing it goes back to the main menu.
    /// </summary>
    public class TutorialGameManager : MonoBehaviour, IGameManager
    {
        const int MAIN_MENU_BUILD_INDEX = 2;

        public float secondsBeforeLeaving = 2f;

        [Inject] Player player;

        GameTurnManager turnManager;

        public bool isStageCompleted { get; private set; }

        [Inject]
        public void Constructor(DiContainer container)
        {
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
            if (isStageCompleted)
                return;

            isStageCompleted = true;
            Observable.Timer(TimeSpan.FromSeconds(secondsBeforeLeaving))
                .Subscribe(_ => ContinueToMainMenu())
                .AddTo(this);
        }

        public void SaveTurn() => turnManager.SaveTurn();

        public void UndoLastTurn() => turnManager.UndoLastTurn();

        public bool SkipEnemiesTurn() => turnManager.SkipEnemiesTurn();

        public bool CanSkipTurn() => turnManager.CanSkipTurn();

        public void QuitToMainMenu() => SceneLoader.LoadScene(MAIN_MENU_BUILD_INDEX);

        public void Restart() => SceneLoader.LoadScene(SceneManager.GetActiveScene().buildIndex);

        public void ContinueToMainMenu() => SceneLoader.LoadScene(MAIN_MENU_BUILD_INDEX);
    }
}
