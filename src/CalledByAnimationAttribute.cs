/*
 * Marker attribute for methods only; it has no members and adds no behaviour itself.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class CalledByAnimationAttribute : Attribute { }
