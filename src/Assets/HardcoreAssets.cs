using System.Runtime.CompilerServices;
using Entities.Human;
using HardcoreMode.Internal;
using UnityEngine;

/// <summary>
/// The hardcore level's assets: the HardcoreContext installer (with the EnemyIcons prefab) and each hardcore
/// stage's challenge limits ("HardcoreChallenge C-L", which AllStages' hardcore stages point at).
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

        for (int c = 1; c <= SceneBuildIndexUtil.CHAPTER_COUNT; c++)
        {
            for (int l = 1; l <= SceneBuildIndexUtil.LEVELS_PER_CHAPTER; l++)
            {
                var name = $"HardcoreChallenge {c}-{l}";
                Host.RegisterAsset(name, () =>
                {
                    var data = ScriptableObject.CreateInstance<HardcoreChallengeData>();
                    data.name = name;
                    if (name == "HardcoreChallenge 1-1")
                    {
                        data.maxTurns = 8;
                        data.maxTimeInSeconds = 60;
                    }
                    return data;
                });
            }
        }
    }
}
