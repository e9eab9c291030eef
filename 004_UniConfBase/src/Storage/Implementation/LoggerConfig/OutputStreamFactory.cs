/*
 * Keeps a registry of output stream prototypes and hands out fresh instances of them. Register
 * adds a prototype, rejecting null and any stream already in the list by Equals; Get checks its
 * arguments, walks the prototypes in registration order and creates a new object of the first one
 * whose CanHandle accepts the output and whose OutputVersion.VersionInt equals the requested one,
 * or returns null.
 */
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    public static class OutputStreamFactory {
        private static List<IOutputStream> streams = new List<IOutputStream>();

        public static IOutputStream Get(VelmerixVersion version, string output) {
            // check the input argument
            if (version == null) {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name,
                    Resources.ArgumentNullException);
            }
            // check the input argument
            if (output == null) {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[1].Name,
                    Resources.ArgumentNullException);
            }
            // The output must be a well-formed relative or absolute URI; a string with an
            // unescaped space, for example, is rejected before any stream is asked.
            if (!Uri.IsWellFormedUriString(output, UriKind.RelativeOrAbsolute)) {
                throw new ArgumentException(Resources.ArgumentExceptionValue,
                    MethodBase.GetCurrentMethod().GetParameters()[1].Name);
            }

            foreach (IOutputStream stream in streams) {
                if (stream.CanHandle(output) && (stream.OutputVersion.VersionInt == version.VersionInt)) {
                    // The registered object only serves as a prototype: a new instance of its type
                    // is created, so the type needs a public parameterless constructor and none of
                    // the prototype's state carries over.
                    return (IOutputStream)Activator.CreateInstance(stream.GetType());
                }
            }
            return null;
        }

        public static void Register(IOutputStream outputStream) {

            if (streams == null)
            {
                streams = new List<IOutputStream>();
            }


            // check the input argument

            if (outputStream == null) {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name,
                    Resources.ArgumentNullException);
            }
            if (streams.Contains(outputStream))
            {
                throw new ArgumentException(Resources.ArgumentExceptionAdd, MethodBase.GetCurrentMethod().GetParameters()[0].Name);
            }
            streams.Add(outputStream);
        }
    }
}
