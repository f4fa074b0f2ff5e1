/*
 * Registers two HUD prefab factories with Host. Each builds a root object with its UI script and
 * fills the script's fields with new children carrying a Button or a TextMeshProUGUI. Program
 * loads both prefabs by these keys and prints the two counters' text after each turn.
 */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level HUD prefabs: InGameUI (undo and skip buttons) and HardcoreGameUI (move and time counters).
/// </summary>
static class LevelAssets
{
    [ModuleInitializer]
    internal static void Register()
    {
        Host.RegisterAsset("Prefabs/InGameUI", () =>
        {
            var root = Host.CreatePrefab("InGameUI");
            var ui = root.AddComponent<InGameUI>();
            ui.undoButton = Host.CreatePrefab("UndoButton", root.transform).AddComponent<Button>();
            ui.skipButton = Host.CreatePrefab("SkipButton", root.transform).AddComponent<Button>();
            return root;
        });

        Host.RegisterAsset("Prefabs/HardcoreGameUI", () =>
        {
            var root = Host.CreatePrefab("HardcoreGameUI");
            var ui = root.AddComponent<HardcoreGameUI>();
            ui.moveCounterText = Host.CreatePrefab("MoveCounterText", root.transform).AddComponent<TextMeshProUGUI>();
            ui.timerText = Host.CreatePrefab("TimerText", root.transform).AddComponent<TextMeshProUGUI>();
            return root;
        });
    }
}
