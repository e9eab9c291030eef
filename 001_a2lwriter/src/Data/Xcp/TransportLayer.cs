/*
 * Keeps a static registry from keyword tokens to TransportLayer subclasses and builds parsed
 * instances from A2L nodes. Add registers a type, replacing any earlier entry for the same token.
 * CreateAndParse looks up node.Type, creates the registered type through its parameterless
 * constructor and hands the node to that instance's Parse. Unknown node types are reported to the
 * parser instance, and the caller gets null. The dictionary is created lazily inside Add, so Add
 * must run before CreateAndParse or Remove can find it.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public abstract class TransportLayer : AbstractElement
    {
        /// <summary>
        /// Registry shared by every subclass; it stays null until the first Add call.
        /// </summary>
        private static Dictionary<string, Type> layers;
        
        internal const string TransportLayerInstance = "TRANSPORT_LAYER_INSTANCE";

        internal abstract void Parse(A2LNode node);

        internal TransportLayer()
        {
        }

        public string LayerInstance { get; set; }
        public CommonParameters Parameters { get; set; }

        internal static void Add(string token, System.Type type)
        {
            // preconditions
            if (token == null)
            {
                throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name);
            }

            if (type == null)
            {
                throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[1].Name);
            }

            // Rejecting types outside the TransportLayer hierarchy lets CreateAndParse cast a
            // created instance back to TransportLayer.
            if (!typeof(TransportLayer).IsAssignableFrom(type))
            {
                var param = System.Reflection.MethodInfo.GetCurrentMethod().GetParameters();
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentUICulture, Resources.ErrorTypeMismatch, typeof(TransportLayer).Name),
                    param[0].Name);
            }

            // create the dictionary
            if (TransportLayer.layers == null)
            {
                TransportLayer.layers = new Dictionary<string, Type>();
            }

            // adding the type
            if (TransportLayer.layers.ContainsKey(token))
            {
                TransportLayer.layers.Remove(token);
            }

            TransportLayer.layers.Add(token, type);
        }

        internal static TransportLayer CreateAndParse(A2LNode node)
        {
            if (TransportLayer.layers.ContainsKey(node.Type))
            {
                System.Type type = TransportLayer.layers[node.Type];

                var types = new Type[0];
                // The flags accept public or non-public instance constructors, so subclasses can
                // keep an internal parameterless constructor like this base class.
                TransportLayer obj = type.GetConstructor(
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                    null,
                    types,
                    null).Invoke(null) as TransportLayer;
                obj.Parse(node);
                return obj;
            }

            // An unregistered block type does not throw; it becomes a parser error at the node's
            // line and file.
            string error = string.Format(CultureInfo.InvariantCulture, Resources.ErrorBlockNotSupported, node.Type);
            A2LError problem = new A2LError(node.Line, node.File, error);
            A2LParser.Instance.AddError(problem);

            return null;
        }

        internal static bool Remove(string token)
        {
            bool res = false;

            // preconditions
            if (token == null)
            {
                throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name);
            }

            TransportLayer.layers.Remove(token);

            return res;
        }
    }
}
