using System;
using UnityEngine;

/// <summary>
/// The version and date of the build, shown in the settings menu; loaded from Resources as "BuildInfo".
/// </summary>
public class BuildInfo : ScriptableObject
{
    public string bundleVersion;
    public DateTime buildDate;
}
