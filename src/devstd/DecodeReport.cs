/*
 * Holds two kinds of completion data: a tree of declarations read from a source file, and the
 * public types of a compiled assembly gathered by reflection. On the source side, the report
 * carries a namespace, includes, classes, delegates and interfaces. A class or delegate extends
 * the plain declared item with its members, and a method extends that item with parameters and
 * local variables. On the assembly side, AssemblyIntellisenseData.Load walks every exported type
 * and sorts it into one dictionary by kind. It calls MemberIntellisenseData.Load on each type to
 * capture that type's public members at once. Every list, dictionary and string field of the
 * source-side types starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace devstd
{
    /// <summary>What IntellisenseManager.DecodeSourceFile reads from an Evsavel source file.</summary>
    public class DecodeReport
    {
        public string NameSpace = "";
        public List<string> Includes = new List<string>();
        /// <summary>
        /// frmMain.ShowCompletion scans this list twice: once to find the class declared last above
        /// the caret, and again to search the methods of every entry with that name, so entries
        /// sharing a name all add their methods.
        /// </summary>
        public List<CDA> Classes = new List<CDA>();
        public List<CDA> Delegates = new List<CDA>();
        public List<IDA> Interfaces = new List<IDA>();
        /// <summary>False when the file does not parse.</summary>
        public bool Ready;
        /// <summary>Last update, as a file time.</summary>
        public long LU;

        public DecodeReport(string file)
        {
        }
    }

    /// <summary>A declared item: field, property, event or interface.</summary>
    public class IDA
    {
        public List<string> Modifiers = new List<string>();
        public string name = "";
        /// <summary>
        /// frmMain.ShowCompletion searches for this text, then whitespace, then name as whole words
        /// to find where a method is declared, so for a method it has to match the text written
        /// before the name in the source.
        /// </summary>
        public string type = "";
    }

    /// <summary>A declared class or delegate.</summary>
    public class CDA : IDA
    {
        public string basetype = "";
        public List<IDA> Fields = new List<IDA>();
        public List<IDA> Events = new List<IDA>();
        public List<IDA> Properties = new List<IDA>();
        public List<MDA> Methods = new List<MDA>();
    }

    /// <summary>A declared method.</summary>
    public class MDA : IDA
    {
        public List<string> Paramerters = new List<string>();
        /// <summary>Local variable name to type.</summary>
        public Dictionary<string, string> LocalVars = new Dictionary<string, string>();
    }

    /// <summary>The public types of a .NET assembly, sorted by kind.</summary>
    public class AssemblyIntellisenseData
    {
        /// <summary>
        /// Each namespace appears once, in the order its first type comes back from
        /// GetExportedTypes; types in the global namespace add nothing here.
        /// </summary>
        public List<string> NameSpaces = new List<string>();
        public Dictionary<Type, MemberIntellisenseData> Classes = new Dictionary<Type, MemberIntellisenseData>();
        public Dictionary<Type, MemberIntellisenseData> Interfaces = new Dictionary<Type, MemberIntellisenseData>();
        public Dictionary<Type, MemberIntellisenseData> Structs = new Dictionary<Type, MemberIntellisenseData>();
        public Dictionary<Type, MemberIntellisenseData> Enumerators = new Dictionary<Type, MemberIntellisenseData>();
        public Dictionary<Type, MemberIntellisenseData> Delegates = new Dictionary<Type, MemberIntellisenseData>();
        public Dictionary<Type, MemberIntellisenseData> Others = new Dictionary<Type, MemberIntellisenseData>();

        /// <summary>
        /// Loads the assembly at the path with Assembly.LoadFrom, then handles its exported types
        /// (the public ones visible from outside) one at a time; a path that cannot be loaded lets
        /// the loader's exception through and nothing is returned.
        /// </summary>
        public static AssemblyIntellisenseData Load(string file)
        {
            AssemblyIntellisenseData data = new AssemblyIntellisenseData();
            foreach (Type t in Assembly.LoadFrom(file).GetExportedTypes())
            {
                if (t.Namespace != null && !data.NameSpaces.Contains(t.Namespace))
                {
                    data.NameSpaces.Add(t.Namespace);
                }
                // The order of tests decides the bucket: an enum is also a value type, and a
                // delegate type is also a class, so each narrower test must come first.
                // System.DayOfWeek passes IsEnum and goes to Enumerators before IsValueType is
                // asked, and System.Action passes the Delegate test before IsClass.
                Dictionary<Type, MemberIntellisenseData> set;
                if (t.IsInterface)
                {
                    set = data.Interfaces;
                }
                else if (t.IsEnum)
                {
                    set = data.Enumerators;
                }
                else if (t.IsValueType)
                {
                    set = data.Structs;
                }
                else if (t.IsSubclassOf(typeof(Delegate)))
                {
                    set = data.Delegates;
                }
                else if (t.IsClass)
                {
                    set = data.Classes;
                }
                else
                {
                    set = data.Others;
                }
                // Members are reflected right away, so the whole cost of reading an assembly is
                // paid during Load.
                set.Add(t, MemberIntellisenseData.Load(t));
            }
            return data;
        }
    }

    /// <summary>The public members of a type.</summary>
    public class MemberIntellisenseData
    {
        /// <summary>
        /// One entry per method; overloads are separate MethodInfo objects and so separate keys,
        /// each with its own parameter array.
        /// </summary>
        public Dictionary<MethodInfo, ParameterInfo[]> Methods = new Dictionary<MethodInfo, ParameterInfo[]>();
        public EventInfo[] Events;
        public FieldInfo[] Fields;
        public PropertyInfo[] Properties;

        /// <summary>
        /// Uses the parameterless GetMethods, GetEvents, GetFields and GetProperties, which return
        /// public instance and static members (for classes, inherited ones too). Methods therefore
        /// also holds property and event accessors, such as get_Length on System.String next to
        /// Length in Properties.
        /// </summary>
        public static MemberIntellisenseData Load(Type type)
        {
            MemberIntellisenseData data = new MemberIntellisenseData();
            foreach (MethodInfo m in type.GetMethods())
            {
                data.Methods.Add(m, m.GetParameters());
            }
            data.Events = type.GetEvents();
            data.Fields = type.GetFields();
            data.Properties = type.GetProperties();
            return data;
        }
    }
}
