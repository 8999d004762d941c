// Stand-in for R2API: the submodule attribute and its reflection helpers.
using System;
using System.Reflection;

namespace R2API.Utils
{
    public class R2APISubmoduleDependency : Attribute
    {
        /// <summary>
        /// Ignores the names it is given, whereas R2API loads the listed submodules.
        /// </summary>
        public R2APISubmoduleDependency(params string[] submodules)
        {
        }
    }

    public static class Reflection
    {
        private const BindingFlags AnyField = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T GetFieldValue<T>(Type staticType, string fieldName) => (T)staticType.GetField(fieldName, AnyField).GetValue(null);

        public static T GetFieldValue<T>(object instance, string fieldName) => (T)instance.GetType().GetField(fieldName, AnyField).GetValue(instance);
    }
}
