/*
 * Registers the factory for the LocalizationService asset. It builds one Language per text column
 * of the table, so both languages have the same keys in the same order.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Renbevan.LocalizationTool;
using UnityEngine;

/// <summary>
/// The localization table: every key the game asks for, in English (default) and Portuguese.
/// </summary>
static class LocalizationAssets
{
    /// <summary>
    /// Each row needs three entries: the key at index 0, English at 1 and Portuguese at 2.
    /// Share/message keeps two format slots, {0} for the level and {1} for the chapter.
    /// </summary>
    static readonly string[][] table =
    {
        // key, en, pt
        new[] { "Generic/chapt", "Chapter ", "Capítulo " },
        new[] { "Generic/chapter", "Chapter", "Capítulo" },
        new[] { "Generic/level", "Level", "Fase" },
        new[] { "Generic/turns", "turns", "turnos" },
        new[] { "Generic/time", "Time", "Tempo" },
        new[] { "Share/message", "I beat level {0} of chapter {1} in Until Dead! Can you?", "Passei a fase {0} do capítulo {1} em Until Dead! Você consegue?" },
        new[] { "Hardcore/need all clues", "Find every clue of this chapter to unlock its hardcore levels.", "Encontre todas as pistas deste capítulo para liberar as fases hardcore." },
        new[] { "YesNo Dialog/exit level", "Leave the level? Your progress in it will be lost.", "Sair da fase? Seu progresso nela será perdido." },
        new[] { "Chapter/home", "Home", "Casa" },
        new[] { "Chapter/industry", "Industry", "Indústria" },
        new[] { "Chapter/road", "Road", "Estrada" },
        new[] { "Chapter/hospital", "Hospital", "Hospital" },
        new[] { "Ending/1", "The sirens have stopped.", "As sirenes pararam." },
        new[] { "Ending/2", "For now, the dead are behind us.", "Por enquanto, os mortos ficaram para trás." },
        new[] { "Month/janeiro", "January", "janeiro" },
        new[] { "Month/fevereiro", "February", "fevereiro" },
        new[] { "Month/marco", "March", "março" },
        new[] { "Month/abril", "April", "abril" },
        new[] { "Month/maio", "May", "maio" },
        new[] { "Month/junho", "June", "junho" },
        new[] { "Month/julho", "July", "julho" },
        new[] { "Month/agosto", "August", "agosto" },
        new[] { "Month/setembro", "September", "setembro" },
        new[] { "Month/outubro", "October", "outubro" },
        new[] { "Month/novembro", "November", "novembro" },
        new[] { "Month/dezembro", "December", "dezembro" },
    };

    [ModuleInitializer]
    internal static void Register()
    {
        Host.RegisterAsset("LocalizationService", () =>
        {
            var service = ScriptableObject.CreateInstance<LocalizationService>();
            // The asset is named after the key it is registered under.
            service.name = "LocalizationService";
            service.languages = new[] { Build("English", "en", 1), Build("Português", "pt", 2) };
            // English, the first language, is the default.
            service.defaultLanguage = service.languages[0];
            return service;
        });
    }

    /// <summary>
    /// The column argument is 1 or 2 and picks the value from each row. A row shorter than column +
    /// 1 would throw IndexOutOfRangeException.
    /// </summary>
    static Language Build(string name, string code, int column)
    {
        return new Language
        {
            name = name,
            code = code,
            phases = table.Select(row => new Language.Phrase { key = row[0], value = row[column] }).ToArray()
        };
    }
}
