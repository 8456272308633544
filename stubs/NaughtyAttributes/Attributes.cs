// Stand-in for NaughtyAttributes: inspector-only markers, with the constructors the game's call sites use.
using System;

namespace NaughtyAttributes
{
    public enum EButtonEnableMode
    {
        Always,
    }

    public enum EColor
    {
        Clear,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public partial class ButtonAttribute : Attribute
    {
        public string Text { get; }
        public EButtonEnableMode SelectedEnableMode { get; }

        public ButtonAttribute(string text = null, EButtonEnableMode enabledMode = EButtonEnableMode.Always)
        {
            Text = text;
            SelectedEnableMode = enabledMode;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class MinMaxSliderAttribute : UnityEngine.PropertyAttribute
    {
        public float MinValue { get; }
        public float MaxValue { get; }

        public MinMaxSliderAttribute(float minValue, float maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class CurveRangeAttribute : UnityEngine.PropertyAttribute
    {
        public float MinX { get; }
        public float MinY { get; }
        public float MaxX { get; }
        public float MaxY { get; }
        public EColor Color { get; }

        public CurveRangeAttribute(float minX, float minY, float maxX, float maxY, EColor color = EColor.Clear)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
            Color = color;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class ReorderableListAttribute : UnityEngine.PropertyAttribute
    {
    }
}
