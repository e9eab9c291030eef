// Stands in for the maker's CanDBLib (DE.Velmerix.UniConf.CanDBLib), which is not available here:
// the CAN database records that DbcStorage and CanSendDbc read and fill.
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.CanDBLib
{
    /// <summary>Value type of a signal (SIG_VALTYPE_ 0, 1, 2).</summary>
    public enum CanDBSigVal
    {
        CAN_DB_VALTYPE_INTEGER = 0,
        CAN_DB_VALTYPE_FLOAT = 1,
        CAN_DB_VALTYPE_DOUBLE = 2
    }

    /// <summary>Value type of an attribute (BA_DEF_).</summary>
    public enum CanDBAttrType
    {
        CAN_DB_INT_ATTRIBUTE,
        CAN_DB_HEX_ATTRIBUTE,
        CAN_DB_FLOAT_ATTRIBUTE,
        CAN_DB_STRING_ATTRIBUTE,
        CAN_DB_ENUM_ATTRIBUTE
    }

    /// <summary>Kind of object an attribute belongs to.</summary>
    public enum CanDBAttribObjRef
    {
        CAN_DB_OBJ_GLOBAL,
        CAN_DB_OBJ_NODE,
        CAN_DB_OBJ_MESSAGE,
        CAN_DB_OBJ_SIGNAL,
        CAN_DB_OBJ_ENVVAR
    }

    /// <summary>A named object of the database (a node).</summary>
    public class CanDBSymbol
    {
        public string name;
    }

    /// <summary>An attribute definition with its default (BA_DEF_, BA_DEF_DEF_).</summary>
    /// <remarks>range: INT/HEX/FLOAT the minimum and maximum, ENUM the value names, STRING null.
    /// def_value: ENUM and STRING a string, INT/HEX an int, FLOAT a double.</remarks>
    public class CanDBAttribDef
    {
        public string name;
        public CanDBAttrType attrType;
        public CanDBAttribObjRef objRef;
        public List<object> range;
        public object def_value;
    }

    /// <summary>An attribute value (BA_).</summary>
    /// <remarks>value: INT/HEX an int, ENUM the int index into the definition's range, FLOAT a double, STRING a string.</remarks>
    public class CanDBAttrib
    {
        public string name;
        public CanDBAttrType attrType;
        public CanDBAttribObjRef objRef;
        public object value;
    }

    /// <summary>A signal of a message (SG_); bitstart is the start bit as written in the DBC.</summary>
    public class CanDBSignal
    {
        public string name;
        public string comment;
        public string unit;
        public ushort bitstart;
        public ushort bitcount;
        public bool issigned;
        public bool ismotorola;
        public bool ismode;
        public bool modeflag;
        public uint mode;
        public double factor;
        public double offset;
        public double min;
        public double max;
        public CanDBSigVal val_type;
    }

    /// <summary>A message (BO_); an extended id has bit 31 set.</summary>
    public class CanDBMessage
    {
        public uint id;
        public string name;
        public string comment;
        public ushort bytcnt;
        public ushort sigcnt;
        public bool can_fd;
        public bool brs_fd;
        public CanDBSymbol station;
        public List<CanDBSignal> siglist;
        public List<CanDBAttrib> attr_list;
    }
}
