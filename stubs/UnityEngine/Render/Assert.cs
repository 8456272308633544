// Stand-in for Unity's UnityEngine.Assertions: Assert throws AssertionException when a check fails.
using System;

namespace UnityEngine.Assertions
{
    public partial class AssertionException : Exception
    {
        public AssertionException(string message) : base(message) { }
    }

    public static partial class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
                throw new AssertionException(message ?? "Assertion failed: value was False, expected True.");
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition)
                throw new AssertionException(message ?? "Assertion failed: value was True, expected False.");
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object o && o == null))
                throw new AssertionException(message ?? "Assertion failed: value was Null, expected not Null.");
        }
    }
}
