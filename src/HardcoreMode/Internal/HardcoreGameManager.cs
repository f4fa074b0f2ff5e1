/*
 * Runs a hardcore level. It counts turns against the challenge cap, runs a timer that starts at
 * the time limit, handles the two ways to lose, and scores a completed stage. Injection builds the
 * turn manager from the enemies and rewindables in the scene. Start then wires the HUD to the move
 * counter and timer, and starts the timer on the player's first move or item use. Running out of
 * turns or dying stops the timer and, after a delay, shows a menu chosen by the lives left.
 * StageCompleted stops the timer, scores the run, stores it and opens the completed menu. Restart
 * reloads the scene while lives remain and otherwise opens the store.
 */
using Entities.Human;
using Extensions;
using Interactables;
using Menus.InGame;
using Renbevan.LocalizationTool;
using Services;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Project.HardcoreMode;
using System.Diagnostics;
using HardcoreMode;
using UnityEngine.Events;

namespace HardcoreMode.Internal
{
    public class HardcoreGameManager : MonoBehaviour, IGameManager
    {
        [AssetList]
        public HardcoreChallengeData challengeData;
    
        [Inject] MovementCounter moveCounter;
        [Inject] StopWatch timer;
        [Inject] Player player;
        [Inject] Inventory inventory;
        [Inject] QuitToMainMenuService quit;

        [Inject(Id = "moveCounterText")] TMPro.TextMeshProUGUI moveCounterText;
        [Inject(Id = "timerText")] TMPro.TextMeshProUGUI timerText;

        GameTurnManager turnManager;
        EndStageTrigger[] endStageTriggers;
        string localizedStringTurns;

        public event Action OnOutOfMoves;
        public event Action OnStageCompleted;

        public bool isStageCompleted { get; set; }

        /// <summary>
        /// Runs at injection, before Start, so turnManager exists once injection is done. It scans
        /// active MonoBehaviours only once, so enemies and rewindables that appear later are not
        /// included.
        /// </summary>
        [Inject]
        public void Constructor(DiContainer container)
        {
            var unfilteredComponents = FindObjectsOfType<MonoBehaviour>();
            var enemies = unfilteredComponents.FilterCast<IEnemy>().ToArray();
            var turnRewindables = unfilteredComponents.FilterCast<ITurnRewindable>().ToArray();

            turnManager = new GameTurnManager(player, turnRewindables, enemies);
            // The turn manager is created with new, so its [Inject] members are filled by this
            // call before Initialize runs.
            container.Inject(turnManager);

            turnManager.Initialize();
        }

        void Start()
        {
            localizedStringTurns = LocalizationService.GetString("Generic/turns");
            endStageTriggers = FindObjectsOfType<EndStageTrigger>();

            moveCounter.OnCountChangedAsObservable
                .Subscribe(count =>
                    moveCounterText.text = $"{count}/{challengeData.maxTurns} {localizedStringTurns}"
                ).AddTo(this);

            // Each count at or above the cap ends the game, except while the player stands in any
            // end trigger. With a cap of 10, reaching the exit on move 10 therefore does not
            // trigger a game over.
            moveCounter.OnCountChangedAsObservable
                .Where(count =>
                    count >= challengeData.maxTurns &&
                    endStageTriggers.All(trigger => !trigger.hasPlayerInside)
                ).Subscribe(_ =>
                    GameoverByOutOfMoves()
                ).AddTo(this);

            timer.OnTickAsObservable.Subscribe(time =>
                timerText.text = HardcoreStringFormatter.TimeToString(time)
            ).AddTo(this);

            timer.initialTime = TimeSpan.FromSeconds(challengeData.maxTimeInSeconds);
            moveCounterText.text = $"{0}/{challengeData.maxTurns} {localizedStringTurns}";
            timerText.text = HardcoreStringFormatter.TimeToString(timer.initialTime);

            player.OnDie += GameoverByPlayerDeath;

            // Take(1) starts the timer only on the first move or item use; later ones are ignored.
            Observable.Merge(
                player.OnBeginMoveAsObservable().AsUnitObservable(),
                player.OnItemUsedAsObservable().AsUnitObservable()
            ).Take(1).Subscribe(_ => 
                BeginLevel()
            ).AddTo(this);
        }

        void GameoverByOutOfMoves()
        {
            player.DieByOutOfMoves();

            timer.Stop();
        
            // With a life left, the out-of-moves menu appears after 2 seconds and the level
            // restarts 1.5 seconds later. With no lives, only the life-over menu appears.
            if (inventory.life > 0)
            {
                Observable
                    .Timer(TimeSpan.FromSeconds(2))
                    .Do(_ => SimpleMenu<HardcoreOutOfMovesMenu>.Show())
                    .Delay(TimeSpan.FromSeconds(1.5))
                    .Subscribe(_ => Restart()).AddTo(this);
            }
            else
            {
                Observable
                    .Timer(TimeSpan.FromSeconds(2))
                    .Subscribe(_ => SimpleMenu<YourLifeIsOverMenu>.Show()).AddTo(this);
            }

            OnOutOfMoves?.Invoke();
        }


        void GameoverByPlayerDeath(DeathType deathType)
        {
            // GameoverByOutOfMoves already handles this death type, so returning here means it
            // costs no life and shows no GameoverMenu.
            if (deathType == DeathType.OutOfMoves) return;
        
            inventory.life--;

            timer.Stop();

            Observable.Timer(TimeSpan.FromSeconds(2))
                .Subscribe(_ =>
                {
                    // Lives are read after the 2-second delay, e.g. one life before dying leaves 0
                    // and shows YourLifeIsOverMenu.
                    if (inventory.life > 0)
                    {
                        SimpleMenu<GameoverMenu>.Show();
                    }
                    else
                    {
                        SimpleMenu<YourLifeIsOverMenu>.Show();
                    }
                }).AddTo(this);
        }

        void BeginLevel()
        {
            timer.Begin();
        }

        public void StageCompleted()
        {
            timer.Stop();

            isStageCompleted = true;

            var sceneBuildIndex = SceneManager.GetActiveScene().buildIndex;

            // ProcessPlayerScore may add bonus money before the result is stored and shown.
            var data = ProcessPlayerScore(sceneBuildIndex);

            inventory.AddScoreData(data);

            HardcoreLevelCompletedMenu.Show(data, challengeData);
        
            OnStageCompleted?.Invoke();
        }

        public HardcoreScoreData ProcessPlayerScore(int levelBuildIndex)
        {
            var oldDataIndex = inventory.hardcoreStageData.FindIndex(data => data.levelBuildIndex == levelBuildIndex);

            var maxTime = TimeSpan.FromSeconds(challengeData.maxTimeInSeconds);

            // With no earlier record for this level, the baseline is a result at the turn cap and
            // full time with no bonuses.
            var oldData = (oldDataIndex >= 0) ? inventory.hardcoreStageData[oldDataIndex] : new HardcoreScoreData(levelBuildIndex, challengeData.maxTurns, maxTime);

            // Time spent is the limit minus the timer's value, e.g. a 120 s limit with 45 s on the
            // timer gives 75 s.
            var timeSpentInLevel = maxTime - timer.time;
        
            // The bonus flags are copied from the old record, so each bonus is paid at most once
            // per level.
            HardcoreScoreData newData = new HardcoreScoreData(levelBuildIndex, moveCounter.count, timeSpentInLevel)
            {
                gotTimeBonus = oldData.gotTimeBonus,
                gotMoveCounterBonus = oldData.gotMoveCounterBonus
            };

            // Finishing within the turn cap pays 10 money the first time.
            if (!oldData.gotMoveCounterBonus && newData.movesCounter <= challengeData.maxTurns)
            {
                newData.gotMoveCounterBonus = true;
                inventory.AddMoney(10);
            }

            // The time bonus pays 15 money the first time it is earned.
            if (!oldData.gotTimeBonus && newData.time <= maxTime)
            {
                newData.gotTimeBonus = true;
                inventory.AddMoney(15);
            }
        
            return newData;
        }

        public void SaveTurn() 
            => turnManager.SaveTurn();

        public void UndoLastTurn()
        {
            // The timer resumes after the turn is rolled back.
            turnManager.UndoLastTurn();
            timer.Continue();
        }

        public bool SkipEnemiesTurn() 
            => turnManager.SkipEnemiesTurn();

        public bool CanSkipTurn()
            => turnManager.CanSkipTurn();

        public void QuitToMainMenu()
            => quit.Quit(QuitReason.Quit, GameMode.Hardcore, SceneManager.GetActiveScene().buildIndex);

        public void Restart()
        {
            // With no lives left, restarting opens the store instead of reloading the scene.
            if (inventory.life <= 0)
            {
                InGameStoreMenu.Show();
                return;
            }

            // Reloading the active scene by its build index starts the level over.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        public void ContinueToMainMenu()
            => quit.Quit(QuitReason.Continue, GameMode.Hardcore, SceneManager.GetActiveScene().buildIndex);        
    }
}
