// Stand-in for Mirror's [Scene] attribute: a marker on string fields holding a scene name.
using System;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class SceneAttribute : UnityEngine.PropertyAttribute
    {
    }
}
