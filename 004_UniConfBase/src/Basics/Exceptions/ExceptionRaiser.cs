using System;
using System.Globalization;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Basics.Exceptions
{
    /// <summary>
    /// Creates the exceptions that the library throws, named after the method and parameter concerned.
    /// Each method returns the exception: the caller throws it.
    /// </summary>
    public static class ExceptionRaiser
    {
        /// <summary>
        /// An argument of the method is not valid.
        /// </summary>
        public static ArgumentException Argument(MethodBase method)
        {
            // No parameter name is set on this exception, only the method in the message.
            return new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "Invalid argument of {0}.", MethodName(method)));
        }

        /// <summary>
        /// The argument at <paramref name="index"/> of the method is not valid.
        /// </summary>
        public static ArgumentException Argument(MethodBase method, int index)
        {
            // The message names the method, and the parameter name comes from the index.
            return new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "Invalid argument of {0}.", MethodName(method)),
                ParameterName(method, index));
        }

        /// <summary>
        /// An argument of the method is not valid, for the reason in <paramref name="message"/>.
        /// </summary>
        public static ArgumentException Argument(MethodBase method, string message)
        {
            // The message is used as given, and the parameter name is always that of the method's
            // first parameter.
            return new ArgumentException(message, ParameterName(method, 0));
        }

        /// <summary>
        /// The first argument of the method is null.
        /// </summary>
        public static ArgumentNullException ArgumentNull(MethodBase method)
        {
            return ArgumentNull(method, 0);
        }

        /// <summary>
        /// The argument at <paramref name="index"/> of the method is null.
        /// </summary>
        public static ArgumentNullException ArgumentNull(MethodBase method, int index)
        {
            // ArgumentNullException takes the parameter name first and the message second, the
            // reverse of ArgumentException.
            return new ArgumentNullException(
                ParameterName(method, index),
                string.Format(CultureInfo.InvariantCulture, "Argument of {0} must not be null.", MethodName(method)));
        }

        /// <summary>
        /// The argument at <paramref name="index"/> of the method is out of its range.
        /// </summary>
        public static ArgumentOutOfRangeException ArgumentOutOfRange(MethodBase method, int index)
        {
            // Like ArgumentNullException, the parameter name comes first and the message second.
            return new ArgumentOutOfRangeException(
                ParameterName(method, index),
                string.Format(CultureInfo.InvariantCulture, "Argument of {0} is out of range.", MethodName(method)));
        }

        /// <summary>
        /// The operation is not valid in the object's current state.
        /// </summary>
        public static InvalidOperationException InvalidOperation(string message)
        {
            return new InvalidOperationException(message);
        }

        /// <summary>
        /// The operation is not supported.
        /// </summary>
        public static NotSupportedException NotSupported()
        {
            return new NotSupportedException();
        }

        /// <summary>
        /// The operation is not supported, for the reason in <paramref name="message"/>.
        /// </summary>
        public static NotSupportedException NotSupported(string message)
        {
            return new NotSupportedException(message);
        }

        /// <summary>
        /// An object is of type <paramref name="actual"/> where <paramref name="expected"/> does not take it.
        /// </summary>
        public static UnexpectedTypeException UnexpectedType(Type actual, Type expected)
        {
            // A null type is printed as "null" instead of throwing.
            return new UnexpectedTypeException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Unexpected type {0} in {1}.",
                    actual?.Name ?? "null",
                    expected?.Name ?? "null"));
        }

        private static string MethodName(MethodBase method)
        {
            if (method == null)
            {
                // A null method is shown as "?" in the message.
                return "?";
            }
            // Gives "Type.Method", e.g. "ExceptionRaiser.MethodName"; a method without a declaring
            // type gives its name alone.
            return method.DeclaringType != null ? method.DeclaringType.Name + "." + method.Name : method.Name;
        }

        private static string ParameterName(MethodBase method, int index)
        {
            if (method == null)
            {
                // With no method, the exception carries no parameter name.
                return null;
            }
            ParameterInfo[] parameters = method.GetParameters();
            // An index outside the parameter list falls back to the method name instead of
            // throwing, e.g. index 3 on a two-parameter method.
            if (index >= 0 && index < parameters.Length)
            {
                return parameters[index].Name;
            }
            return method.Name;
        }
    }
}
