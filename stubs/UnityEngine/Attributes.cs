// Stand-in for the Unity engine: the attributes the scripts carry.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    // Marks a static method that the player calls when the app starts.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }

    // Stand-in only: a component that no prefab holds, which the app adds itself when it is missing, so a
    // blank prefab does not make it on demand.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddedAtRuntimeAttribute : Attribute
    {
    }
}
