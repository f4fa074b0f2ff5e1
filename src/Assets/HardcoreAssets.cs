using System.Runtime.CompilerServices;
using Entities.Human;
using HardcoreMode.Internal;
using UnityEngine;

/// <summary>
/// The hardcore level's assets: the HardcoreContext installer (with the EnemyIcons prefab) and the first
/// hardcore level's challenge limits.
/// </summary>
static class HardcoreAssets
{
    [ModuleInitializer]
    internal static void Register()
    {
        Host.RegisterAsset("HardcoreContext", () =>
        {
            var context = ScriptableObject.CreateInstance<HardcoreContext>();
            SerializedField.Set(context, "iconsPrefab", Resources.Load<EnemyIcons>("Prefabs/EnemyIcons"));
            return context;
        });

        Host.RegisterAsset("HardcoreChallenge 1-1", () =>
        {
            var data = ScriptableObject.CreateInstance<HardcoreChallengeData>();
            data.name = "HardcoreChallenge 1-1";
            data.maxTurns = 8;
            data.maxTimeInSeconds = 60;
            return data;
        });
    }
}
