// Stand-in for the Unity engine (inspector attributes HeaderAttribute and HideInInspector, and the
// UnityEngine.Serialization and UnityEngine.Assertions namespaces that some files import).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.Serialization
{
    // Imported by a game file; nothing in it is used.
    internal static class SerializationNamespace
    {
    }
}

namespace UnityEngine.Assertions
{
    // Imported by a game file; nothing in it is used.
    internal static class AssertionsNamespace
    {
    }
}
