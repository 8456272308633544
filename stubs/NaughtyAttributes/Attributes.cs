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
        /// <summary>
        /// These constructors drop their arguments, whereas NaughtyAttributes keeps them as
        /// properties that its inspector drawers read.
        /// </summary>
        public ButtonAttribute(string text = null, EButtonEnableMode enabledMode = EButtonEnableMode.Always)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class MinMaxSliderAttribute : UnityEngine.PropertyAttribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class CurveRangeAttribute : UnityEngine.PropertyAttribute
    {
        public CurveRangeAttribute(float minX, float minY, float maxX, float maxY, EColor color = EColor.Clear)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class ReorderableListAttribute : UnityEngine.PropertyAttribute
    {
    }
}
