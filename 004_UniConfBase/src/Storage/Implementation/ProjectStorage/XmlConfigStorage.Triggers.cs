/*
 * Converts condition and arithmetic expression trees to and from nested XML elements. It also
 * reads the trigger, group, filter, signal source, device, interface and signal sections of a
 * recording configuration into a RecordingConfiguration. The expression writers and readers mirror
 * each other: WriteBoolExpression pairs with ReadBoolExpression, and WriteArithExpression pairs
 * with ReadArithOperand; a read that meets an unknown or incomplete element returns null, which
 * discards the whole enclosing expression. The readers share id-keyed dictionaries that
 * InitializeReadDictionaries creates and ClearReadLists empties and releases. Elements refer to
 * each other only by id and resolve only against what those dictionaries already hold, so
 * interfaces must be read before filters, filters and signals before groups, and conditions before
 * triggers. Triggers, interfaces and signal sources are also cached by id, so a repeated id yields
 * the earlier instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using static DE.Velmerix.UniConf.Base.Model.Conversion;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    /// <summary>
    /// A storage for recording configuration, using xml files.
    /// </summary>
    public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage
    {
        #region Methods

        /// <summary>
        /// Writes expr as one XML element appended under root, recursing through AND, OR and NOT so
        /// the whole tree is nested element by element. Types are matched by exact GetType()
        /// equality, so a subclass of a handled expression type is not recognised. An unrecognised
        /// expression leaves node null and writes nothing at all.
        /// </summary>
        private void WriteBoolExpression(XmlNode root, IExpression expr)
        {
            // Stays null for unrecognised expression types; the check at the end then skips
            // appending.
            XmlNode node = null;

            if (typeof(AndExpression) == expr.GetType())
            {
                AndExpression e = expr as AndExpression;

                // AND and OR wrap their operands in Left and Right child elements, each holding
                // one expression element; a AND b becomes AND with Left containing a and Right
                // containing b. ReadBoolExpression finds the wrappers by name, not by position.
                node = root.OwnerDocument.CreateElement("AND");
                XmlNode left = root.OwnerDocument.CreateElement("Left");
                XmlNode right = root.OwnerDocument.CreateElement("Right");
                node.AppendChild(left);
                node.AppendChild(right);

                // Each operand is appended into its wrapper, which already hangs under node; node
                // itself joins root only at the end, so the subtree is complete before it enters
                // the document.
                this.WriteBoolExpression(left, e.Left);
                this.WriteBoolExpression(right, e.Right);
            }
            else if (typeof(OrExpression) == expr.GetType())
            {
                OrExpression e = expr as OrExpression;

                node = root.OwnerDocument.CreateElement("OR");
                XmlNode left = root.OwnerDocument.CreateElement("Left");
                XmlNode right = root.OwnerDocument.CreateElement("Right");
                node.AppendChild(left);
                node.AppendChild(right);

                this.WriteBoolExpression(left, e.Left);
                this.WriteBoolExpression(right, e.Right);
            }
            else if (typeof(Negation) == expr.GetType())
            {
                Negation e = expr as Negation;
                // NOT gets no wrapper: its single operand is written as the direct first child,
                // which is exactly where ReadBoolExpression looks for it.
                node = root.OwnerDocument.CreateElement("NOT");
                this.WriteBoolExpression(node, e.Expression);
            }
            else if (typeof(ConstExpression) == expr.GetType())
            {
                ConstExpression e = expr as ConstExpression;
                // A constant whose value is neither bool nor Condition still produces a Const
                // element, but one without type or value attributes, so ReadBoolExpression cannot
                // rebuild it.
                node = root.OwnerDocument.CreateElement("Const");

                Type constType = e.Value.GetType();

                if (e.Value is bool)
                {
                    // The type text is the runtime type name of the value, the same text
                    // ReadBoolExpression compares with typeof(bool).Name before parsing the value
                    // with bool.TryParse.
                    AddAttribute(node, "type", constType.Name);
                    AddAttribute(node, "value", e.ValueString);
                }
                else if (e.Value is Condition)
                {
                    // A Condition constant stores only its id; on reading, the id is looked up
                    // among the conditions already read rather than rebuilding the condition here.
                    AddAttribute(node, "type", "Condition");
                    Condition condition = e.Value as Condition;
                    AddAttribute(node, "id", condition.Id);
                }
            }

            if (node != null)
            {
                root.AppendChild(node);
            }
        }

        /// <summary>
        /// Writes an arithmetic expression tree under root. Binary operators write both operands
        /// directly as their first and second child, with no Left/Right wrappers, so child order is
        /// operand order. For example, MUL(ADD(x, 2), 3) becomes MUL containing ADD (with Const x
        /// and Const 2) followed by Const 3. ReadArithOperand reads ChildNodes[0] as the left
        /// operand and ChildNodes[1] as the right.
        /// </summary>
        private void WriteArithExpression(XmlNode root, IExpression expr)
        {
            XmlNode node = null;

            // The exact runtime type picks the element name; the base-class checks only decide
            // whether the operands come from Left/Right or from a single Expression.
            Type myType = expr.GetType();

            if (expr is AbstractBinaryExpression)
            {
                if (typeof(AddExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("ADD");
                }
                else if (typeof(DivExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("DIV");
                }
                else if (typeof(MulExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("MUL");
                }
                else if (typeof(SubExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("SUB");
                }
                else if (typeof(BitAndExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("BitAnd");
                }
                else if (typeof(BitOrExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("BitOr");
                }
                else if (typeof(BitShiftExpression) == myType)
                {
                    // Shift records its direction as the boolean left attribute taken from
                    // LeftShift, which ReadArithOperand passes back to the BitShiftExpression
                    // constructor.
                    node = root.OwnerDocument.CreateElement("Shift");

                    BitShiftExpression e = (BitShiftExpression)expr;
                    AddAttribute(node, "left", e.LeftShift);
                }
                else if (typeof(BitXorExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("BitXor");
                }
                else if (typeof(ModExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("MOD");
                }
                else if (typeof(PowerExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("POWER");
                }

                var valueExpr = (AbstractBinaryExpression)expr;
                // An operand of unrecognised type writes nothing, leaving its parent with fewer
                // than two children, and ReadArithOperand then rejects the parent.
                if (node != null)
                {
                    WriteArithExpression(node, valueExpr.Left);
                    WriteArithExpression(node, valueExpr.Right);
                }
            }
            else if (expr is AbstractUnaryExpression)
            {
                if (typeof(ConstExpression) == myType)
                {
                    ConstExpression e = expr as ConstExpression;
                    node = root.OwnerDocument.CreateElement("Const");

                    // Every arithmetic constant is tagged as Double whatever its value, variable
                    // names included; the reader ignores this tag and decides by trying to parse
                    // the value text as a number.
                    AddAttribute(node, "type", typeof(double).Name);
                    AddAttribute(node, "value", e.ValueString);
                }
                else if (typeof(BracketExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("Bracket");
                }
                else if (typeof(ExpExpression) == myType)
                {
                    node = root.OwnerDocument.CreateElement("Exp");
                }
                else if (typeof(Negation) == myType)
                {
                    node = root.OwnerDocument.CreateElement("Negative");
                }

                var valueExpr = (AbstractUnaryExpression)expr;
                // A unary expression with no operand, such as a constant, gets no child element.
                if (valueExpr.Expression != null && node != null)
                {
                    this.WriteArithExpression(node, valueExpr.Expression);
                }
            }

            if (node != null)
            {
                root.AppendChild(node);
            }
        }

        /// <summary>
        /// Reads a boolean expression, the mirror of <see cref="WriteBoolExpression"/>.
        /// </summary>
        /// <param name="node">The expression node (AND, OR, NOT or Const).</param>
        /// <returns>The expression or null, if a part of it is unknown.</returns>
        private IBoolExpression ReadBoolExpression(XmlNode node)
        {
            // Null means the expression could not be rebuilt; it propagates upward, so one
            // unreadable leaf makes every enclosing AND, OR or NOT null too.
            IBoolExpression result = null;

            if (node.Name == "AND" || node.Name == "OR")
            {
                IExpression left = null;
                IExpression right = null;

                // Only the first child of each wrapper is read; if Left or Right occurs twice, the
                // later one wins.
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.Name == "Left" && child.ChildNodes.Count > 0)
                    {
                        left = this.ReadBoolExpression(child.ChildNodes[0]);
                    }
                    else if (child.Name == "Right" && child.ChildNodes.Count > 0)
                    {
                        right = this.ReadBoolExpression(child.ChildNodes[0]);
                    }
                }

                // Both operands are required; a missing or unreadable side discards the whole AND
                // or OR.
                if (left != null && right != null)
                {
                    // One branch serves both operators: the element name picks the concrete class,
                    // and Left and Right are set through the common base class.
                    AbstractBinBoolExpression e = node.Name == "AND" ? (AbstractBinBoolExpression)new AndExpression() : new OrExpression();
                    e.Left = left;
                    e.Right = right;
                    result = e;
                }
            }
            else if (node.Name == "NOT")
            {
                // A NOT without children, or with an unreadable first child, yields null rather
                // than a negation of nothing.
                IBoolExpression expression = node.ChildNodes.Count > 0 ? this.ReadBoolExpression(node.ChildNodes[0]) : null;
                if (expression != null)
                {
                    result = new Negation() { Expression = expression };
                }
            }
            else if (node.Name == "Const")
            {
                string type = GetAttribute(node, "type");

                if (type == typeof(bool).Name)
                {
                    bool value;
                    // A value text that bool.TryParse rejects leaves result null, so the constant
                    // and every expression around it are dropped.
                    if (bool.TryParse(GetAttribute(node, "value"), out value))
                    {
                        result = new ConstExpression() { Value = value };
                    }
                }
                else if (type == "Condition")
                {
                    // The id is resolved against this.conditions, so those must already be read
                    // when triggers are parsed; the ConstExpression then holds the shared
                    // Condition instance, not a copy built here.
                    uint id = GetUnsignedAttribute(node, "id");
                    // For a missing id, the trigger name is found by the XPath ancestor::Trigger
                    // from this node, and the error goes to OnError. Result stays null, so the
                    // trigger loses that list and the read continues.
                    if (this.conditions.ContainsKey(id))
                    {
                        result = new ConstExpression() { Value = this.conditions[id] };
                    }
                    else
                    {
                        // This is a configuration error
                        this.OnError(string.Format(CultureInfo.CurrentCulture,
                            "The condition {0} used by trigger {1} was not found. The trigger's condition list will not be present. " +
                            "Please check and adept your configuration.", id, GetAttribute(node.SelectSingleNode("ancestor::Trigger"), "name")));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the arithmetic expression written below <paramref name="root"/>, the mirror of <see cref="WriteArithExpression"/>.
        /// </summary>
        /// <param name="root">The node holding the expression node.</param>
        /// <returns>The expression or null.</returns>
        private IArithExpression ReadArithExpression(XmlNode root)
        {
            // Only the first child of root is read; the as cast gives null both when root is empty
            // and when the rebuilt expression does not implement IArithExpression.
            return root.ChildNodes.Count > 0 ? this.ReadArithOperand(root.ChildNodes[0]) as IArithExpression : null;
        }

        /// <summary>
        /// Reads one node of an arithmetic expression and its operands.
        /// </summary>
        /// <param name="node">The expression node.</param>
        /// <returns>The expression or null, if it is unknown.</returns>
        private IExpression ReadArithOperand(XmlNode node)
        {
            // At most one of these is set by the switch; an unknown element name leaves both null,
            // and the method then returns null at the end.
            AbstractBinaryExpression binary = null;
            AbstractUnaryExpression unary = null;

            switch (node.Name)
            {
                case "ADD":
                    binary = new AddExpression();
                    break;
                case "DIV":
                    binary = new DivExpression();
                    break;
                case "MUL":
                    binary = new MulExpression();
                    break;
                case "SUB":
                    binary = new SubExpression();
                    break;
                case "BitAnd":
                    binary = new BitAndExpression();
                    break;
                case "BitOr":
                    binary = new BitOrExpression();
                    break;
                case "Shift":
                    // The left attribute holds the shift direction written by WriteArithExpression
                    // from LeftShift.
                    binary = new BitShiftExpression(GetBooleanAttribute(node, "left"));
                    break;
                case "BitXor":
                    binary = new BitXorExpression();
                    break;
                case "MOD":
                    binary = new ModExpression();
                    break;
                case "POWER":
                    binary = new PowerExpression();
                    break;
                case "Const":
                    // numbers are written as double, variable names as they are
                    double number;
                    string value = GetAttribute(node, "value");
                    // With the invariant culture, the value text "2.5" becomes the double 2.5,
                    // while "rpm" fails to parse and is kept as the string, so a variable
                    // reference round-trips as its name.
                    unary = new ConstExpression()
                    {
                        Value = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (object)number : value
                    };
                    break;
                case "Bracket":
                    unary = new BracketExpression();
                    break;
                case "Exp":
                    unary = new ExpExpression();
                    break;
                case "Negative":
                    unary = new Negation();
                    break;
            }

            if (binary != null)
            {
                // A binary node needs exactly two children. With one or three, both operands stay
                // null and the node is rejected; ADD over Const 1 and Const 2 gives 1 + 2, while
                // ADD over Const 1 alone gives null.
                IExpression left = node.ChildNodes.Count == 2 ? this.ReadArithOperand(node.ChildNodes[0]) : null;
                IExpression right = node.ChildNodes.Count == 2 ? this.ReadArithOperand(node.ChildNodes[1]) : null;
                if (left == null || right == null)
                {
                    return null;
                }

                binary.Left = left;
                binary.Right = right;
                return binary;
            }

            // A unary node without children is returned as it is, with Expression unset; that is
            // the normal case for Const, whose value sits in attributes. Otherwise only the first
            // child is read, and an unreadable operand rejects the node.
            if (unary != null && node.ChildNodes.Count > 0)
            {
                IExpression expression = this.ReadArithOperand(node.ChildNodes[0]);
                if (expression == null)
                {
                    return null;
                }

                unary.Expression = expression;
            }

            return unary;
        }

        /// <summary>
        /// Clears the read lists.
        /// </summary>
        private void ClearReadLists()
        {
            // Each field is cleared and then set to null, so this must follow
            // InitializeReadDictionaries. Clear on a field that is already null throws a
            // NullReferenceException, and after this call no id can be resolved until the
            // dictionaries are created again.
            this.filter.Clear();
            this.filter = null;

            this.trigger.Clear();
            this.trigger = null;

            this.signals.Clear();
            this.signals = null;

            this.sources.Clear();
            this.sources = null;

            this.devices.Clear();
            this.devices = null;

            this.interfaces.Clear();
            this.interfaces = null;

            this.deviceRasters.Clear();
            this.deviceRasters = null;

            this.functions.Clear();
            this.functions = null;

            this.conditions.Clear();
            this.conditions = null;

            // daqListsToId also belongs to the write lists, so this empties the same field a write
            // pass uses.
            this.daqListsToId.Clear();
            this.daqListsToId = null;

            this.ccpChannelToDaqListId.Clear();
            this.ccpChannelToDaqListId = null;

            this.idToDaqList.Clear();
            this.idToDaqList = null;

            this.ccpChannelToRaster.Clear();
            this.ccpChannelToRaster = null;

            this.idToCcpChannel.Clear();
            this.idToCcpChannel = null;

            this.triggerableToTriggerId.Clear();
            this.triggerableToTriggerId = null;

            this.xcpChannelToDaqListId.Clear();
            this.xcpChannelToDaqListId = null;

            this.xcpChannelToRasterId.Clear();
            this.xcpChannelToRasterId = null;

            this.xcpDaqLists.Clear();
            this.xcpDaqLists = null;

            this.xcpRaster.Clear();
            this.xcpRaster = null;

            this.xcpVariableToRasterId.Clear();
            this.xcpVariableToRasterId = null;

            this.xcpVarToRasterIdList.Clear();
            this.xcpVarToRasterIdList = null;
        }

        /// <summary>
        /// Clears the write lists.
        /// </summary>
        private void ClearWriteLists()
        {
            // This is the same field ClearReadLists releases; calling this after ClearReadLists
            // without creating the field again throws, because it is already null.
            this.daqListsToId.Clear();
            this.daqListsToId = null;

            this.rasterList.Clear();
            this.rasterList = null;

            this.xcpDaqListList.Clear();
            this.xcpDaqListList = null;
        }

        /// <summary>
        /// Initializes the read dictionaries.
        /// </summary>
        private void InitializeReadDictionaries()
        {
            // Each dictionary maps ids or model objects from the XML to things already built, so
            // later elements can refer to earlier ones; calling this again replaces them all with
            // empty ones.
            this.filter = new Dictionary<uint, IFilter>();
            this.trigger = new Dictionary<uint, ITrigger>();
            this.signals = new Dictionary<uint, ISignal>();
            this.sources = new Dictionary<uint, ISignalSource>();
            this.devices = new Dictionary<uint, IMeasureDevice>();
            this.interfaces = new Dictionary<uint, LoggerInterface>();
            this.deviceRasters = new Dictionary<uint, Dictionary<uint, CcpRaster>>();
            this.functions = new Dictionary<uint, EcuFunction>();
            this.conditions = new Dictionary<uint, Condition>();
            this.daqListsToId = new Dictionary<DaqList, uint>();
            // SortedList keeps these two maps ordered by ascending channel id, unlike the
            // Dictionary fields around them.
            this.ccpChannelToDaqListId = new SortedList<uint, uint>();
            this.idToDaqList = new Dictionary<uint, DaqList>();
            this.ccpChannelToRaster = new SortedList<uint, CcpRaster>();
            this.idToCcpChannel = new Dictionary<uint, CcpChannel>();
            this.triggerableToTriggerId = new Dictionary<ITriggerable, uint>();
            this.xcpChannelToDaqListId = new Dictionary<IXcpChannel, uint>();
            this.xcpChannelToRasterId = new Dictionary<IXcpChannel, uint>();
            this.xcpDaqLists = new Dictionary<uint, XcpDaqList>();
            this.xcpRaster = new Dictionary<uint, XcpRaster>();
            this.xcpVariableToRasterId = new Dictionary<XcpVariable, uint>();
            this.xcpVarToRasterIdList = new Dictionary<XcpVariable, Collection<uint>>();
            this.diagDevDict = new Dictionary<uint, DiagnoseDevice>();
        }

        /// <summary>
        /// Initializes the write dictionaries.
        /// </summary>
        private void InitializeWriteDictionaries()
        {
            // daqListsToId is shared with the read dictionaries, so starting a write pass replaces
            // any map left over from reading.
            this.daqListsToId = new Dictionary<DaqList, uint>();
            this.rasterList = new List<Raster>();
            this.xcpDaqListList = new List<XcpDaqList>();
        }

        /// <summary>
        /// Reads the trigger.
        /// </summary>
        /// <param name="triggerList">The trigger list.</param>
        /// <param name="result">The configuration.</param>
        private void ReadTrigger(XmlNodeList triggerList, RecordingConfiguration result)
        {
            // Only elements named Trigger are handled; any other node in the list is skipped.
            foreach (XmlNode node in triggerList)
            {
                if (node.Name == "Trigger")
                {
                    ITrigger newTrigger = this.ReadTrigger(node);
                    if (newTrigger != null)
                    {
                        result.AddTrigger(newTrigger);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a trigger.
        /// </summary>
        /// <param name="node">The XML-node.</param>
        /// <returns>new trigger or null</returns>
        private ITrigger ReadTrigger(XmlNode node)
        {
            // The id doubles as the cache key: a trigger already read under this id is returned as
            // the same instance without reading the node again.
            uint id = GetUnsignedAttribute(node, "id");

            if (this.trigger.ContainsKey(id))
            {
                return this.trigger[id];
            }

            // CreateTrigger chooses the trigger class from the type attribute. A null from it
            // skips all parsing, and nothing is cached, so a later node with the same id is tried
            // again.
            ITrigger newTrigger = CreateTrigger(GetAttribute(node, "type"));

            if (newTrigger != null)
            {
                newTrigger.FollowUpTime = GetUnsignedAttribute(node, "followupTime");
                newTrigger.Id = id;
                newTrigger.Name = GetAttribute(node, "name");
                newTrigger.SuppressLogEvent = GetBooleanAttribute(node, "noLog");
                // The 0 is the fallback used for maxChange.
                newTrigger.ChangeCount = GetAttribute(node, "maxChange", 0);
                newTrigger.InitialState = GetBooleanAttribute(node, "initialOn");

                // Two Sequence-nodes follow
                foreach (XmlNode sequenceNode in node.ChildNodes)
                {
                    // An unreadable list expression does not clear anything: OnList or OffList
                    // keeps the value the new trigger was created with.
                    if (sequenceNode.Name == "OffList" && sequenceNode.ChildNodes.Count > 0)
                    {
                        IBoolExpression offList = this.ReadBoolExpression(sequenceNode.ChildNodes[0]);
                        if (offList != null)
                        {
                            newTrigger.OffList = offList;
                        }
                    }
                    else if (sequenceNode.Name == "OnList" && sequenceNode.ChildNodes.Count > 0)
                    {
                        IBoolExpression onList = this.ReadBoolExpression(sequenceNode.ChildNodes[0]);

                        if (onList != null)
                        {
                            newTrigger.OnList = onList;
                        }
                    }
                }

                if (newTrigger != null)
                {
                    // The trigger is registered only after parsing. The check at the top
                    // guarantees the id is not yet a key, so Add does not throw here.
                    this.trigger.Add(newTrigger.Id, newTrigger);
                }
            }

            return newTrigger;
        }

        /// <summary>
        /// Reads the groups.
        /// </summary>
        /// <param name="groups">The groups.</param>
        /// <param name="result">The configuration.</param>
        private void ReadGroups(XmlNodeList groups, RecordingConfiguration result)
        {
            // A group whose type is not recognised comes back as null and is left out of the
            // configuration.
            foreach (XmlNode node in groups)
            {
                if (node.Name == "Group")
                {
                    IGroup newGroup = this.ReadGroup(node);
                    if (newGroup != null)
                    {
                        result.AddGroup(newGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a group.
        /// </summary>
        /// <param name="node">The XML-node.</param>
        /// <returns>new group or null</returns>
        private IGroup ReadGroup(XmlNode node)
        {
            IGroup newGroup = null;

            string type = GetAttribute(node, "type");
            // The type attribute is compared to the class names ChannelGroup, EvChannelGroup and
            // MessageGroup; any other text gives null.
            if (type == typeof(ChannelGroup).Name)
            {
                newGroup = this.ReadChannelGroup(node);
            }
            else if (type == typeof(EvChannelGroup).Name)
            {
                newGroup = this.ReadEvChannelGroup(node);
            }
            else if (type == typeof(MessageGroup).Name)
            {
                newGroup = this.ReadMessageGroup(node);
            }

            if (newGroup != null)
            {
                // These settings are common to all three group kinds and are applied only after
                // the kind-specific reader has filled in the members.
                newGroup.BufferMaxSize = GetUnsignedAttribute(node, "bufferMaxSize");
                newGroup.BufferMinSize = GetUnsignedAttribute(node, "bufferMinSize");

                // bufferType is stored as an unsigned number and converted through int to the
                // BufferType enum, so 1 becomes the member whose value is 1.
                newGroup.BufferType = (BufferType)(int)GetUnsignedAttribute(node, "bufferType");
                newGroup.Identifier = GetUnsignedAttribute(node, "id");
                newGroup.PretriggerSize = GetUnsignedAttribute(node, "pretriggerSize");
                newGroup.RelativeMaxSize = GetBooleanAttribute(node, "relMax");
                newGroup.RelativeMinSize = GetBooleanAttribute(node, "relMin");
                newGroup.RelativePreTriggerSize = GetBooleanAttribute(node, "relPreTrigger");
                newGroup.PretriggerTime = GetUnsignedAttribute(node, "pretriggerTime");
                newGroup.Transfer = GetBooleanAttribute(node, "transfer");
                // ReadTriggerable receives the same node once the rest of the group is set.
                this.ReadTriggerable(node, newGroup);
            }

            return newGroup;
        }

        /// <summary>
        /// Reads a message group.
        /// </summary>
        /// <param name="node">The xml node.</param>
        /// <returns>new group or null.</returns>
        private IGroup ReadMessageGroup(XmlNode node)
        {
            var result = new MessageGroup();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Filter")
                {
                    // Filter children hold only ids, which resolve against filters already
                    // registered by ReadFilter; an unknown id is dropped without any error.
                    uint filterId = GetUnsignedAttribute(childNode, "id");
                    if (this.filter.ContainsKey(filterId))
                    {
                        result.AddFilter(this.filter[filterId]);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads a channel group.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>new group or null.</returns>
        private IGroup ReadChannelGroup(XmlNode node)
        {
            var result = new ChannelGroup();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Channel")
                {
                    // Channel ids resolve against this.signals, so signals must be read first;
                    // unknown ids are skipped silently.
                    uint signalId = GetUnsignedAttribute(childNode, "id");
                    if (this.signals.ContainsKey(signalId))
                    {
                        result.AddSignal(this.signals[signalId]);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads an event channel group.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>new group or null.</returns>
        private IGroup ReadEvChannelGroup(XmlNode node)
        {
            var result = new EvChannelGroup();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "EChannel")
                {
                    // This works like the channel group, except that the child elements are named
                    // EChannel.
                    uint signalId = GetUnsignedAttribute(childNode, "id");
                    if (this.signals.ContainsKey(signalId))
                    {
                        result.AddSignal(this.signals[signalId]);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the filter.
        /// </summary>
        /// <param name="filterList">The filter list.</param>
        /// <param name="result">The result.</param>
        private void ReadFilter(XmlNodeList filterList, RecordingConfiguration result)
        {
            foreach (XmlNode node in filterList)
            {
                if (node.Name == "Filter")
                {
                    IFilter newFilter = null;
                    // The first four types are compared to fixed strings and the last two to class
                    // names via typeof; any other type leaves newFilter null, and the node is
                    // ignored.
                    string type = GetAttribute(node, "type");

                    if (type == "MaskValueFilter")
                    {
                        newFilter = ReadMaskValueFilter(node);
                    }
                    else if (type == "RangeFilter")
                    {
                        newFilter = ReadRangeFilter(node);
                    }
                    else if (type == "SysMsgFilter")
                    {
                        newFilter = ReadSysMsgFilter(node);
                    }
                    else if (type == "StatusFilter")
                    {
                        newFilter = ReadStatusFilter(node);
                    }
                    else if (type == typeof(PGRangeFilter).Name)
                    {
                        newFilter = ReadPGRangeFilter(node);
                    }
                    else if (type == typeof(PGSourceFilter).Name)
                    {
                        newFilter = ReadPGSourceFilter(node);
                    }

                    if (newFilter != null)
                    {
                        newFilter.Identifier = GetUnsignedAttribute(node, "id");
                        newFilter.Name = GetAttribute(node, "name");
                        // The interface id resolves only against interfaces already registered by
                        // ReadLoggerInterface; an unknown id leaves Interface unset.
                        uint id = GetUnsignedAttribute(node, "interface");
                        if (this.interfaces.ContainsKey(id))
                        {
                            newFilter.Interface = this.interfaces[id];
                        }

                        // A filter with id 0 is read but neither registered nor added, so no group
                        // can reference it. A second filter with the same non-zero id makes
                        // Dictionary.Add throw.
                        if (newFilter.Identifier != 0)
                        {
                            this.filter.Add(newFilter.Identifier, newFilter);
                            result.AddFilter(newFilter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the signal sources.
        /// </summary>
        /// <param name="signalSources">The signal sources.</param>
        /// <param name="configuration">The configuration.</param>
        private void ReadSignalSources(XmlNodeList signalSources, RecordingConfiguration configuration)
        {
            foreach (XmlNode node in signalSources)
            {
                if (node.Name == "SignalSource")
                {
                    // This goes through the shared source cache, so a source already read, for
                    // example inside an interface's SignalSourceList, is added to the
                    // configuration as the same instance.
                    ISignalSource newSource = this.ReadSignalSource(node);

                    if (newSource != null)
                    {
                        configuration.AddSignalSource(newSource);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the devices.
        /// </summary>
        /// <param name="deviceList">The device list.</param>
        /// <param name="config">The config.</param>
        private void ReadDevices(XmlNodeList deviceList, RecordingConfiguration config)
        {
            foreach (XmlNode node in deviceList)
            {
                if (node.Name == "Device")
                {
                    // A null device or one with id 0 is kept out of both the configuration and the
                    // id lookup. For a duplicate id, AddDevice has already run before
                    // Dictionary.Add throws.
                    IMeasureDevice newDevice = this.ReadDevices(node);

                    if ((newDevice != null) && (newDevice.Id != 0))
                    {
                        config.AddDevice(newDevice);
                        this.devices.Add(newDevice.Id, newDevice);
                    }
                }
            }

            // deviceModule is emptied and set to null once every device node has been read, so
            // later reads find it null.
            if (this.deviceModule != null)
            {
                this.deviceModule.Clear();
                this.deviceModule = null;
            }
        }

        /// <summary>
        /// Reads the interfaces.
        /// </summary>
        /// <param name="ifaces">The ifaces.</param>
        /// <param name="config">The config.</param>
        private void ReadInterfaces(XmlNodeList ifaces, RecordingConfiguration config)
        {
            foreach (XmlNode node in ifaces)
            {
                // Only top-level elements named HardwareInterface are read; each becomes a
                // LoggerInterface wrapping a nested HardwareInterface element.
                if (node.Name == "HardwareInterface")
                {
                    LoggerInterface newInterface = this.ReadLoggerInterface(node);
                    if (newInterface != null)
                    {
                        config.AddInterface(newInterface);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a logger interface.
        /// </summary>
        /// <param name="node">The XML-node.</param>
        /// <returns>new LoggerInterface or null.</returns>
        private LoggerInterface ReadLoggerInterface(XmlNode node)
        {
            uint id = GetUnsignedAttribute(node, "id");
            // Cached by id like triggers and sources, so a repeated id returns the earlier
            // instance without rereading the node.
            if (this.interfaces.ContainsKey(id))
            {
                return this.interfaces[id];
            }

            LoggerInterface newiface = new LoggerInterface();
            newiface.Id = id;
            newiface.Name = GetAttribute(node, "name");
            newiface.InterfaceNumber = GetUnsignedAttribute(node, "interfaceNumber");
            newiface.VirtInterfaceNumber = GetUnsignedAttribute(node, "virtIntf");
            // If several HardwareInterface children exist, the last one for which ReadInterface
            // returns non-null wins.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "HardwareInterface")
                {
                    IInterface iface = ReadInterface(childNode);
                    if (iface != null)
                    {
                        newiface.HWInterface = iface;
                    }
                }
                else if (childNode.Name == "SignalSourceList")
                {
                    foreach (XmlNode subNode in childNode.ChildNodes)
                    {
                        if (subNode.Name == "SignalSource")
                        {
                            // These sources go through the same cache as top-level signal sources,
                            // so an id used in both places yields one shared instance.
                            ISignalSource source = this.ReadSignalSource(subNode);
                            if (source != null)
                            {
                                newiface.AddSignalSource(source);
                            }
                        }
                    }
                }
            }

            // Without a hardware interface, the logger interface is discarded and not registered,
            // so filters naming its id will not resolve; sources read for it stay in the source
            // cache.
            if (newiface.HWInterface == null)
            {
                newiface = null;
            }
            else
            {
                this.interfaces.Add(newiface.Id, newiface);
            }

            return newiface;
        }

        /// <summary>
        /// Reads the signal source.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>new signalsource.</returns>
        private ISignalSource ReadSignalSource(XmlNode node)
        {
            ISignalSource source;
            uint id = GetUnsignedAttribute(node, "id");

            // A cached source is returned as it is; none of the attributes below are applied
            // again.
            if (this.sources.ContainsKey(id))
            {
                source = this.sources[id];
            }
            else
            {
                string path = GetAttribute(node, "filePath");
                // The path from the file is passed through GetAbsolutePath before any storage is
                // constructed with it.
                path = this.GetAbsolutePath(path);
                string type = GetAttribute(node, "type");

                if (type == typeof(A2LStorage).Name)
                {
                    source = new A2LStorage(path);
                }
                else if (type == typeof(DbcStorage).Name)
                {
                    source = new DbcStorage(path);
                }
                else if (type == typeof(DbcStorageExtended).Name)
                {
                    source = new DbcStorageExtended(path);
                }
                else if (type == typeof(SystemSignalStorage).Name)
                {
                    source = new SystemSignalStorage(path);
                }
                else if (type == typeof(Obd2DiagStorage).Name)
                {
                    source = new Obd2DiagStorage(path);
                    // OBD-II sources get their extra parameters read here, before the common
                    // attributes below are applied.
                    ReadDiagnoseStorage(node, source as DiagnoseStorage);
                }
                else if (type == typeof(AutosarStorage).Name)
                {
                    source = new AutosarStorage(path);
                }
                else
                {
                    // Any other type name falls back to StorageFactory, which chooses by path
                    // alone. If it returns null, nothing is cached and null is returned.
                    source = StorageFactory<ISignalSource>.GetStorage(path);
                }

                if (source != null)
                {
                    // The source is cached before its properties are set; the Id assigned below
                    // comes from the same attribute as this key.
                    this.sources.Add(id, source);

                    source.Comment = GetAttribute(node, "comment");
                    source.Name = GetAttribute(node, "name");
                    source.Id = GetUnsignedAttribute(node, "id");
                    source.Version = GetVersionAttribute(node, "version");
                    source.HasArPdus = GetAttribute(node, "arpdu", false);

                    // canFD only affects sources implementing IDbcInterface; for any other source
                    // the attribute is ignored.
                    bool canFd = GetAttribute(node, "canFD", false);
                    if (canFd)
                    {
                        if (source is IDbcInterface dbc)
                        {
                            dbc.IsCanFd = true;
                        }
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// Fills the OBD-II parameters of an Obd2DiagStorage from optional child elements of the
        /// source node. A missing child leaves its properties unchanged, and each GetAttribute call
        /// carries a fallback value, such as 500000 for bitrate. Any other DiagnoseStorage is
        /// returned from without changes.
        /// </summary>
        private void ReadDiagnoseStorage(XmlNode node, DiagnoseStorage diagnoseStorage)
        {
            if (diagnoseStorage == null)
            {
                return;
            }

            if (diagnoseStorage is Obd2DiagStorage)
            {
                Obd2DiagStorage obd2DiagStorage = (Obd2DiagStorage)diagnoseStorage;
                XmlNode childNode;

                childNode = FindSubNode(node, "Obd2InterfaceParam");
                if (childNode != null)
                {
                    obd2DiagStorage.IP_BitRate = GetAttribute(childNode, "bitrate", 500000);
                    obd2DiagStorage.IP_ExtendedFrames = GetAttribute(childNode, "extendedFrame", false);
                }

                childNode = FindSubNode(node, "Obd2CommParam");
                if (childNode != null)
                {
                    obd2DiagStorage.CP_ToP2Can = GetAttribute(childNode, "toP2Can", 50);
                    obd2DiagStorage.CP_ToP2sCan = GetAttribute(childNode, "toP2sCan", 5000);
                    obd2DiagStorage.CP_ToNAr = GetAttribute(childNode, "toNAr", 25);
                    obd2DiagStorage.CP_ToNCr = GetAttribute(childNode, "toNCr", 150);
                    obd2DiagStorage.CP_SingleRequest = GetAttribute(childNode, "singleReq", true);
                    obd2DiagStorage.CP_ForceEobd = GetAttribute(childNode, "forceEobd", false);
                    obd2DiagStorage.CP_ForcePduLen = GetAttribute(childNode, "forcePduMax", true);
                }

                childNode = FindSubNode(node, "Obd2ClientParam");
                if (childNode != null)
                {
                    obd2DiagStorage.CL_IgnOffAct = GetAttribute(childNode, "ignOffAct", false);
                    obd2DiagStorage.CL_LogSupportedPar = GetAttribute(childNode, "logSuppPar", true);
                }

                childNode = FindSubNode(node, "InfoType");
                if (childNode != null)
                {
                    obd2DiagStorage.CL_IgnOffAct = GetAttribute(childNode, "ignOffAct", false);
                    obd2DiagStorage.CL_LogSupportedPar = GetAttribute(childNode, "logSuppPar", true);
                    obd2DiagStorage.INFO_GetVIN = GetAttribute(childNode, "vin", true);
                    obd2DiagStorage.INFO_GetCalibrationID = GetAttribute(childNode, "cid", false);
                    obd2DiagStorage.INFO_GetCVN = GetAttribute(childNode, "cvn", false);
                    obd2DiagStorage.INFO_GetEcuName = GetAttribute(childNode, "name", false);
                    obd2DiagStorage.INFO_GetIPT_Spark = GetAttribute(childNode, "ipts", false);
                    obd2DiagStorage.INFO_GetIPT_Compr = GetAttribute(childNode, "iptc", false);
                }

                // The trigger is not resolved here. Its id is recorded against the storage in
                // triggerableToTriggerId, and id 0 means no entry is made.
                uint trigggerId = GetUnsignedAttribute(node, "trigger");
                if (trigggerId != 0)
                {
                    this.triggerableToTriggerId.Add((ITriggerable)obd2DiagStorage, trigggerId);
                }
            }
        }

        /// <summary>
        /// Reads the signals.
        /// </summary>
        /// <param name="signalList">The signal list.</param>
        /// <param name="config">The config.</param>
        private void ReadSignals(XmlNodeList signalList, RecordingConfiguration config)
        {
            // Each call replaces deviceSignals with a new, empty map, so contents left from an
            // earlier call are dropped.
            this.deviceSignals = new Dictionary<uint, Collection<ISignal>>();

            foreach (XmlNode node in signalList)
            {
                this.ReadSetSignal(config, node);
            }
        }

        /// <summary>
        /// Reads the set signal.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="node">The node.</param>
        private void ReadSetSignal(RecordingConfiguration config, XmlNode node)
        {
            // Nodes not named Signal are ignored. ReadSignal builds the signal, and a null result
            // is not added to the configuration.
            if (node.Name == "Signal")
            {
                ISignal newSignal = this.ReadSignal(node);

                if (newSignal != null)
                {
                    config.AddSignal(newSignal);
                }
            }
        }

        #endregion
    }
}
