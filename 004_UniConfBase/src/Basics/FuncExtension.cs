using System;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// Extension to run an action on an object inside an expression.
    /// </summary>
    public static class FuncExtension
    {
        /// <summary>
        /// Runs the action on the object and returns the object.
        /// </summary>
        public static T Func<T>(this T obj, Action<T> action)
        {
            // A null action is skipped; the object is always returned, so calls can be chained.
            action?.Invoke(obj);
            return obj;
        }
    }
}
