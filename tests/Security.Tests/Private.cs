using System.Reflection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>Reads and calls the members that the program wires to itself privately.</summary>
    internal static class Private
    {
        /// <summary>
        /// Instance and static, public and non-public are all included, so one lookup finds any
        /// member by name.
        /// </summary>
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelled field fails here with a
        /// NullReferenceException.
        /// </summary>
        internal static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Flags).GetValue(target);

        /// <summary>
        /// GetMethod throws AmbiguousMatchException for an overloaded name, and Invoke wraps any
        /// exception from the method in TargetInvocationException.
        /// </summary>
        internal static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method, Flags).Invoke(target, args);
    }
}
