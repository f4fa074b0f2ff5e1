// Stand-in for Odin's Sirenix.OdinInspector (see README): inspector attributes (inert), ValueDropdownList, SerializedMonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Only the members shown exist, while Odin's InfoMessageType also has None, Info and Warning,
    /// and its ButtonSizes has larger sizes.
    /// </summary>
    public enum InfoMessageType { Error }
    public enum ButtonSizes { Small }
    public enum InlineEditorModes { LargePreview }
    public enum SdfIconType { }

    public class ShowInInspectorAttribute : Attribute { }
    public class HideInEditorModeAttribute : Attribute { }
    public class DisableInEditorModeAttribute : Attribute { }
    public class ReadOnlyAttribute : Attribute { }
    public class DelayedAttribute : Attribute { }
    public class TableListAttribute : Attribute { }
    public class AssetListAttribute : Attribute { }

    /// <summary>
    /// The constructors here drop their arguments, while Odin's attributes keep them in fields for
    /// their drawers.
    /// </summary>
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
    }

    public class ButtonGroupAttribute : Attribute
    {
        public ButtonGroupAttribute(string group = "_DefaultGroup") { }
    }

    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title) { }
    }

    public class TitleGroupAttribute : Attribute
    {
        public TitleGroupAttribute(string title) { }
    }

    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text) { }
    }

    public class SuffixLabelAttribute : Attribute
    {
        public SuffixLabelAttribute(string label) { }
        public bool Overlay { get; set; }
    }

    public class MinValueAttribute : Attribute
    {
        public MinValueAttribute(double minValue) { }
    }

    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { }
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition) { }
    }

    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition) { }
    }

    public class DisableIfAttribute : Attribute
    {
        public DisableIfAttribute(string condition) { }
    }

    public class RequiredAttribute : Attribute
    {
        public RequiredAttribute(InfoMessageType messageType) { }
    }

    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool Expanded { get; set; }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action, bool includeChildren = false) { }
    }

    public class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string valuesGetter) { }
    }

    public class InlineEditorAttribute : Attribute
    {
        public InlineEditorAttribute(InlineEditorModes inlineEditorMode) { }
    }

    public class CustomContextMenuAttribute : Attribute
    {
        public CustomContextMenuAttribute(string menuItem, string action) { }
    }

    /// <summary>
    /// Empty, unlike Odin's, which is a list of text and value items with Add methods.
    /// </summary>
    public class ValueDropdownList<T>
    {
    }

    /// <summary>In Odin, serializes what Unity cannot; here a plain MonoBehaviour.</summary>
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}
