using System.Reflection;

/// <summary>
/// Sets a serialized field of an asset's object, private ones too, as the editor's inspector does.
/// </summary>
static class SerializedField
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        while (type.GetField(field, Fields) == null)
        {
            type = type.BaseType;
        }
        type.GetField(field, Fields).SetValue(target, value);
    }
}
