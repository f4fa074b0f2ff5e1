using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A life being produced: it takes productionTime from its start, which is kept in PlayerPrefs so the
/// production goes on while the game is closed.
/// </summary>
public class LifeProduction
{
    public const string PREFS_KEY = "lifeProduction.start";
    public static readonly TimeSpan productionTime = TimeSpan.FromMinutes(30);

    public bool isProducing => PlayerPrefs.HasKey(PREFS_KEY);

    public bool isProductionFinalized => isProducing && remainingTime <= TimeSpan.Zero;

    public TimeSpan remainingTime
    {
        get
        {
            if (!isProducing)
            {
                return TimeSpan.Zero;
            }

            var start = DateTime.Parse(PlayerPrefs.GetString(PREFS_KEY), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            var remaining = start + productionTime - DateTime.UtcNow;
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }
    }

    internal void Begin()
    {
        PlayerPrefs.SetString(PREFS_KEY, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
    }

    internal void End()
    {
        PlayerPrefs.DeleteKey(PREFS_KEY);
    }
}
