/*
 * Builds the entries for the editor's completion list. GetIntellisenseData turns a state number, a
 * source file, the word before the caret and the current class and method into a dictionary keyed
 * by the text shown, and GenerateCompletionData filters that dictionary by the typed prefix into
 * DefaultCompletionData items. Its data comes from three places: the keyword table read in the
 * constructor, parsed source files in Reps (filled by UpdateOrAdd) and reflected assemblies in AID
 * (filled by UpdateAID). FindTypeSForWord and its siblings turn source type names into reflected
 * Types, and ReflectType, ReflectStaticType and ReflectSelf turn those Types into member entries.
 * UpdateOrAdd and UpdateAID must run before lookups. Until they do, lookups return at most the
 * keywords and members of the built-in types mapped by DT.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Windows.Forms;

using devstdlib;
using devstdlib.Gui;
using devstdlib.Gui.CompletionWindow;

using System.IO;

using ALParser;
namespace devstd
{
	/// <summary>
	/// Implements the completion-window provider interface. All lookup state lives in the public
	/// dictionaries below, so the caller can fill Reps and AID before asking for completion data.
	/// </summary>
	class CodeCompletionProvider : ICompletionDataProvider
    {
		/// <summary>
		/// Kept only so the ImageList property can hand the window the form's image list.
		/// </summary>
		frmMain mainForm;
        /// <summary>
        /// Characters that ProcessKey reports as insertion keys. They commit the selected entry
        /// instead of extending the typed word.
        /// </summary>
        List<char> keys;
        
        /// <summary>
        /// Keyword entries from Keywords.dat, keyed by keyword. They are copied whole into the
        /// results of the state-2 fallback and of the default state.
        /// </summary>
        public Dictionary<string, INTELIDATA> Intel;
        /// <summary>
        /// Parse results keyed by source file path. Lookups that take a file argument find nothing
        /// from source when that path is missing here.
        /// </summary>
        public Dictionary<String, DecodeReport> Reps;
        /// <summary>
        /// Reflected assembly data keyed by assembly file path. Every type, namespace, enum and
        /// delegate lookup in this class scans all of its values.
        /// </summary>
        public Dictionary<String, AssemblyIntellisenseData> AID;
        /// <summary>
        /// Maps the language's built-in type keywords to the simple names of System types.
        /// FindTypeSForWord and the state-2 lookup consult it before searching the assemblies.
        /// </summary>
        Dictionary<string, string> DT = new Dictionary<string, string>();
      
        public CodeCompletionProvider(frmMain mainForm)
        {
            try
            {
                // The main form is stored first, so the ImageList property can work even if a
                // later setup step throws.
                this.mainForm = mainForm;
                keys = new List<char>();
                keys.Add((char)Keys.OemPeriod);
                keys.Add((char)Keys.Oemcomma);
                keys.Add(' ');
                keys.Add('\r');
                keys.Add('&');
                keys.Add('(');
                keys.Add('%');
                keys.Add('\r');

                // Each keyword maps to the simple name of a System type. FindTypeSForWord adds the
                // "System." prefix, so "integer" resolves to System.Int32 and "sub" to
                // System.Void.
                DT.Add("string", "String");
                DT.Add("integer", "Int32");
                DT.Add("sub", "Void");
                DT.Add("object", "Object");
                DT.Add("shortint", "Int16");
                DT.Add("longint", "Int64");
                DT.Add("uinteger", "UInt32");
                DT.Add("ulongint", "UInt64");
                DT.Add("ushortint", "UInt16");
                DT.Add("boolean", "Boolean");
                DT.Add("byte", "Byte");
                DT.Add("sbyte", "SByte");
                DT.Add("char", "Char");
                DT.Add("real", "Double");
                DT.Add("decimal", "Decimal");
                DT.Add("float", "Single");

                // The manager is initialized before any call to DecodeSourceFile or DecodeAssembly
                // made through UpdateOrAdd or UpdateAID.
                IntellisenseManager.Initialize();
                // The three dictionaries are created before the keyword file is read. A missing or
                // unreadable file therefore leaves Intel empty, but Reps and AID stay usable.
                Intel = new Dictionary<string, INTELIDATA>();
                Reps = new Dictionary<String, DecodeReport>();
                AID = new Dictionary<string, AssemblyIntellisenseData>();
                // The file is read from the Data folder beside the executable, with one keyword
                // per line.
                String[] intell = File.ReadAllLines(Path.Combine(Application.StartupPath, "Data", "Keywords.dat"));
                foreach (String q in intell)
                {
                    // A leading comma is a marker, not part of the keyword. ",foo" is stored as
                    // "foo" with index 0, while "foo" without the comma gets index 5. A keyword
                    // that appears twice makes Add throw, which ends loading at that line.
                    if (q.StartsWith(","))
                    {
                        Intel.Add(q.Remove(0,1), new INTELIDATA("Evsavel Language Keyword", q.Remove(0, 1), "predefined", 0, null, null));
                    }
                    else
                    {
                        Intel.Add(q, new INTELIDATA("Evsavel Language Keyword", q, "predefined", 5, null, null));
                    }
                }

            }
            catch (Exception e)
            {
                // Any setup failure is passed to the log, and the constructor returns normally
                // with whatever was built up to that point.
                Log.CallExceptionOccurd(e, 2025);
            }
        }

        /// <summary>
        /// Returns the declared type name of a member called word. It looks first in the parsed
        /// classes of file, then on the reflected root type. For source members the type is the
        /// declared text and may contain dots. For reflected members it is the simple Type.Name,
        /// such as "String". It sets attach to true when the match is a reflected event. It returns
        /// "" when the file was never parsed or nothing matches.
        /// </summary>
        private string ReturnElementType(Type root, string word, string file , ref bool attach)
        {
            string r = "";
            if (Reps.ContainsKey(file) == false)
            {
                return r;
            }

                // r is not reset for each class. Once any class has supplied a match, the
                // reflection fallback below is skipped for every class after it.
                foreach (CDA q in Reps[file].Classes)
                {
                    // Fields, events, methods and properties are checked in that order, and later
                    // matches overwrite earlier ones. A property and a field of the same name
                    // therefore yield the property's type.
                    foreach (IDA a in q.Fields)
                    {
                        if (a.name == word)
                        {
                            r = a.type;
                        }
                    }
                    foreach (IDA a in q.Events)
                    {
                        if (a.name == word)
                        {
                            r = a.type;
                        }
                    }
                    foreach (MDA a in q.Methods)
                    {
                        if (a.name == word)
                        {
                            r = a.type;
                        }
                    }
                    foreach (IDA a in q.Properties)
                    {
                        if (a.name == word)
                        {
                            r = a.type;
                        }
                    }

                    // The reflection fallback runs only while no source member has matched so far.
                    // Its first hit returns at once, without visiting the remaining classes.
                    if (r == "")
                    {
                        if (root != null)
                        {
                                // GetProperty and GetField by name find public instance or static
                                // members only. A property shadowed in a derived class can throw
                                // AmbiguousMatchException, which propagates to the caller.
                                PropertyInfo p = root.GetProperty(word);
                                if (p != null)
                                {
                                    return p.PropertyType.Name;
                                }
                                FieldInfo f = root.GetField(word);
                                if (f != null)
                                {
                                    return f.FieldType.Name;
                                }
                                // Only a reflected event sets attach. The caller then switches
                                // from listing members to offering a handler-creation entry for
                                // the returned delegate type.
                                EventInfo ef = root.GetEvent(word);
                                if (ef != null)
                                {
                                    attach = true;
                                    return ef.EventHandlerType.Name;
                                }
                                // Array.Find returns the first public method with this name. With
                                // overloads, only that method's return type is used.
                                MethodInfo mf = Array.Find(root.GetMethods(), m => m.Name == word);
                                if (mf != null)
                                {
                                    return mf.ReturnType.Name;
                                }
                        }
                    }
                }
            

            return r;
        }
        /// <summary>
        /// Resolves a dotted chain such as "self.Control.Font" to a reflected Type. It starts at
        /// the base type of the current source class and walks each segment with ReturnElementType.
        /// The result is then written into intelwindow in one of three ways: the type's members
        /// (neither flag set), a constructor entry (assign) or a delegate-creation entry (attach).
        /// attach may also be switched on during the walk by ReturnElementType.
        /// </summary>
        private void ReflectSelf(String[] ls , String file , ref Dictionary<string, INTELIDATA> intelwindow , ref bool attach , ref bool assign , String classname)
        {
            Type elementType = null;
            if (Reps.ContainsKey(file))
            {
                foreach (CDA q in Reps[file].Classes)
                {
                    // With a class name, only that class's base type seeds the walk. With an empty
                    // name, every parsed class is visited and the last one whose base type
                    // resolves wins.
                    if (classname != "")
                    {
                        if (q.name == classname)
                        {
                            // FindTypeSForWord can return several Types with the same simple name.
                            // The foreach keeps only the last one.
                            Dictionary<Type,byte> types = FindTypeSForWord(q.basetype);
                            if (types.Count > 0)
                            {
                                foreach (KeyValuePair<Type , byte> h in types)
                                {
                                    elementType = h.Key;
                                }
                            }
                        }
                    }
                    else
                    {
                        Dictionary<Type, byte> types = FindTypeSForWord(q.basetype);
                        if (types.Count > 0)
                        {
                            foreach (KeyValuePair<Type, byte> h in types)
                            {
                                elementType = h.Key;
                            }
                        }
                    }
                }
            }

                // The walk starts at index 1 because index 0 is "self". A segment that does not
                // resolve leaves elementType unchanged, so the chain continues from the last type
                // that did resolve.
                for (int h = 1; h < ls.Length; h++)
                {
                    String type = ReturnElementType(elementType, ls[h] , file , ref attach);
                    if (type != "")
                    {
                        // Source types may be written fully qualified. Only the text after the
                        // last dot is looked up, so "System.Drawing.Font" is searched as "Font".
                        if (type.Contains("."))
                        {
                            String[] parts = type.Split('.');
                            Dictionary<Type, byte> types = FindTypeSForWord(parts[parts.Length - 1]);
                            if (types.Count > 0)
                            {
                                foreach (Type tp in types.Keys)
                                {
                                    elementType = tp;
                                }
                            }
                        }
                        else
                        {
                            Dictionary<Type, byte> types = FindTypeSForWord(type);
                            if (types.Count > 0)
                            {
                                foreach (Type tp in types.Keys)
                                {
                                    elementType = tp;
                                }
                            }
                        }
                    }
                }


                // Neither flag is set, so this lists the resolved type's instance members,
                // including inherited ones, and returns.
                if (elementType != null && attach == false && assign == false)
                {
                    ReflectType(elementType, ref intelwindow);
                    return;
                }
                else
                {
                    // Assign mode offers one entry keyed by the type name. Its description lists
                    // every public constructor signature, one per line, and it inserts " new Name
                    // (  );".
                    if (elementType != null && assign == true)
                    {
                        if (elementType.IsClass)
                        {
                            StringBuilder signatures = new StringBuilder();
                            foreach (ConstructorInfo constructor in elementType.GetConstructors())
                            {
                                string parameters = "";
                                // Parameters are joined by prepending ", " to each one and then
                                // removing only the first character. (Int32 a, String b) becomes
                                // ", Int32 a, String b" and then " Int32 a, String b", keeping a
                                // leading space.
                                foreach (ParameterInfo parameter in constructor.GetParameters())
                                {
                                    parameters += ", " + parameter.ToString();
                                }

                                if (parameters.Length > 0)
                                {
                                    parameters = parameters.Remove(0, 1);
                                }

                                signatures.AppendLine(elementType.Name + "(" + parameters + ")");
                            }
                            intelwindow.Add(elementType.Name, new INTELIDATA(signatures.ToString(), " new " + elementType.Name + " (  );", elementType.Namespace, 0, elementType, null));
                        }
                        else
                        {
                            // Enums have no public constructors to show. Their entry uses the full
                            // type name as the description and inserts just the simple name.
                            if (elementType.IsEnum)
                            {
                                intelwindow.Add(elementType.Name, new INTELIDATA(elementType.ToString(), elementType.Name, elementType.Namespace, 0, elementType, null));
                            }
                            else
                            {
                                // Types that are neither class nor enum, for example structs, get
                                // the same constructor listing and insertion text as classes.
                                StringBuilder signatures = new StringBuilder();
                                foreach (ConstructorInfo constructor in elementType.GetConstructors())
                                {
                                    string parameters = "";
                                    foreach (ParameterInfo parameter in constructor.GetParameters())
                                    {
                                        parameters += ", " + parameter.ToString();
                                    }

                                    if (parameters.Length > 0)
                                    {
                                        parameters = parameters.Remove(0, 1);
                                    }

                                    signatures.AppendLine(elementType.Name + "(" + parameters + ")");
                                }
                                intelwindow.Add(elementType.Name, new INTELIDATA(signatures.ToString(), " new " + elementType.Name + " (  );", elementType.Namespace, 0, elementType, null));
                            }
                        }
                    }
                    else
                    {
                        // Attach mode expects elementType to be a delegate. The signature shown is
                        // that of its Invoke method, which is the handler shape the delegate
                        // accepts.
                        if (elementType != null && attach == true)
                        {
                            StringBuilder signatures = new StringBuilder();
                            foreach (MethodInfo i in elementType.GetMethods())
                            {
                                if (i.Name == "Invoke")
                                {
                                    string parameters = "";
                                    foreach (ParameterInfo parameter in i.GetParameters())
                                    {
                                        parameters += ", " + parameter.ToString();
                                    }

                                    if (parameters.Length > 0)
                                    {
                                        parameters = parameters.Remove(0, 1);
                                    }

                                    signatures.AppendLine(elementType.Name + "(" + parameters + ")");
                                }
                            }
                            // The inserted text names a handler built from the last chain segment
                            // with an "On" prefix. For ls = {"self","Click"} and an EventHandler
                            // type, it inserts " new EventHandler ( OnClick );".
                            intelwindow.Add(elementType.Name, new INTELIDATA(signatures.ToString(), " new " + elementType.Name + " ( On" + ls[ls.Length - 1] + " );", elementType.Namespace, 7, elementType, null));
                        }
                    }
                }
            
        }
        /// <summary>
        /// Re-parses a source file and stores the report only when the parse reports Ready. A
        /// failed or unready parse leaves any earlier report in place, so lookups keep using the
        /// last good result.
        /// </summary>
        public void UpdateOrAdd(string file)
        {
            try
            {
                if (Reps.ContainsKey(file) == false)
                {
                    // The first parse of a path adds a new entry. Nothing is stored when the parse
                    // is not Ready.
                    DecodeReport drs2 = IntellisenseManager.DecodeSourceFile(file);
                    if (drs2.Ready)
                    {
                        // LU is stamped with the current time as a UTC Windows file time.
                        drs2.LU = DateTime.Now.ToFileTimeUtc();
                        Reps.Add(file, drs2);
                    }
                }
                else
                {
                    // For a known path the stored report is replaced as a whole, so members
                    // removed from the file disappear from completion.
                    DecodeReport drs = IntellisenseManager.DecodeSourceFile(file);
                    if (drs.Ready)
                    {
                        Reps[file] = drs;
                        Reps[file].LU = DateTime.Now.ToFileTimeUtc();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads reflection data for an assembly path once. An existing entry is never replaced, so
        /// later calls for the same path do nothing. Exceptions from decoding are caught and
        /// ignored, which leaves AID unchanged.
        /// </summary>
        public void UpdateAID(string file)
        {
            try
            {
                if (AID.ContainsKey(file) == false)
                {
                    // A null result from DecodeAssembly is not stored, so a later call for the
                    // same path tries again.
                    AssemblyIntellisenseData d = IntellisenseManager.DecodeAssembly(file);
                    if (d != null)
                    {
                        if (AID.ContainsKey(file) == false)
                        {
                            AID.Add(file, d);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the instance members of type and of each of its base types to intelwindow, keyed by
        /// member name. The derived type is processed before its bases, and existing keys are never
        /// overwritten. A derived member therefore hides a base member of the same name, and
        /// overloads collapse to the first one seen.
        /// </summary>
        void ReflectType(Type type, ref Dictionary<string, INTELIDATA> intelwindow)
        {
            MemberIntellisenseData i = MemberIntellisenseData.Load(type);

                foreach (KeyValuePair<MethodInfo, ParameterInfo[]> f in i.Methods)
                {
                    // Only public instance methods qualify, and the attribute test below narrows
                    // them further.
                    if (f.Key.IsPublic && f.Key.IsStatic == false)
                    {
                        // The attributes must equal one of these exact flag sets. Methods carrying
                        // any extra flag are left out, for example property and event accessors,
                        // which also have SpecialName. An override without NewSlot is left out at
                        // its own level, but its declaration in the base type can still match
                        // there.
                        if (f.Key.Attributes == (MethodAttributes.Public | MethodAttributes.HideBySig) ||
                            f.Key.Attributes == (MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot))
                        {
                            string parameters = "";
                            foreach (ParameterInfo parameter in f.Value)
                            {
                                parameters += ", " + parameter.ToString();
                            }

                            if (parameters.Length > 0)
                            {
                                parameters = parameters.Remove(0, 1);
                            }
                            // The signature is shown in the description, and the inserted text is
                            // always "Name( )" whatever the parameters.
                            if (intelwindow.ContainsKey(f.Key.Name) == false)
                            {
                                intelwindow.Add(f.Key.Name, new INTELIDATA(f.Key.Name + "(" + parameters + ")", f.Key.Name + "( )", type.Namespace, 1, null, null));
                            }
                        }
                    }
                }
                // Events and properties are added whether static or instance. Fields are filtered
                // to public instance fields.
                foreach (EventInfo f in i.Events)
                {
                    if (intelwindow.ContainsKey(f.Name) == false)
                    {
                        intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, type.Namespace, 6, type, null));
                    }
                }
                foreach (FieldInfo f in i.Fields)
                {
                    if (f.IsPublic)
                    {
                        if (intelwindow.ContainsKey(f.Name) == false && f.IsStatic == false)
                        {
                            intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, type.Namespace, 3, type, null));
                        }
                    }
                }
                foreach (PropertyInfo f in i.Properties)
                {
                    if (intelwindow.ContainsKey(f.Name) == false)
                    {
                        intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, type.Namespace, 4, type, null));
                    }
                }

                // The recursion stops when BaseType is null, which happens at Object and at
                // interfaces. Every class list therefore ends with Object's members unless a
                // derived member already took the name.
                if (type.BaseType != null)
                {
                    ReflectType(type.BaseType, ref intelwindow);
                }
            

        }

        /// <summary>
        /// The static counterpart of ReflectType. It collects public static methods, public static
        /// fields, and all events and properties, walking up the base types in the same way.
        /// </summary>
        void ReflectStaticType(Type type, ref Dictionary<string, INTELIDATA> intelwindow)
        {
            MemberIntellisenseData i = MemberIntellisenseData.Load(type);

            foreach (KeyValuePair<MethodInfo, ParameterInfo[]> f in i.Methods)
            {
                if (f.Key.IsPublic && f.Key.IsStatic == true)
                {
                    // A static method is listed only when its attributes exactly equal
                    // Public|Static|HideBySig, with or without HasSecurity.
                    if (f.Key.Attributes == (MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.HideBySig | MethodAttributes.HasSecurity) ||
                        f.Key.Attributes == (MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.HideBySig))
                    {
                        string parameters = "";
                        foreach (ParameterInfo parameter in f.Value)
                        {
                            parameters += ", " + parameter.ToString();
                        }

                        if (parameters.Length > 0)
                        {
                            parameters = parameters.Remove(0, 1);
                        }
                        if (intelwindow.ContainsKey(f.Key.Name) == false)
                        {
                            intelwindow.Add(f.Key.Name, new INTELIDATA(f.Key.Name + "(" + parameters + ")", f.Key.Name + "( )", type.Namespace, 1, null, null));
                        }
                        else
                        {
                            // Unlike ReflectType, a second method with the same name extends the
                            // entry. Its signature is appended to the description on a new line,
                            // so an overloaded method shows one line per overload while still
                            // inserting "Name( )".
                            intelwindow[f.Key.Name] = new INTELIDATA(intelwindow[f.Key.Name].Description + Environment.NewLine + f.Key.Name + "(" + parameters + ")", f.Key.Name + "( )", type.Namespace, 1, null, null);
                        }
                    }
                }
            }
            foreach (EventInfo f in i.Events)
            {
                if (intelwindow.ContainsKey(f.Name) == false)
                {
                    intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, type.Namespace, 6, type, null));
                }
            }
            foreach (FieldInfo f in i.Fields)
            {
                if (f.IsPublic)
                {
                    // Only public static fields are listed, the mirror of ReflectType's
                    // instance-field filter.
                    if (intelwindow.ContainsKey(f.Name) == false && f.IsStatic == true)
                    {
                        intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, type.Namespace, 3, type, null));
                    }
                }
            }
            foreach (PropertyInfo f in i.Properties)
            {
                if (intelwindow.ContainsKey(f.Name) == false)
                {
                    intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, type.Namespace, 4, type, null));
                }
            }

            // Base types are walked too, so inherited static members appear after the type's own.
            if (type.BaseType != null)
            {
                ReflectStaticType(type.BaseType, ref intelwindow);
            }
        }
        /// <summary>
        /// Returns the completion entries for one request, keyed by displayed text. state picks the
        /// kind of lookup, file selects the parse report, lastword is the word or dotted chain
        /// before the caret, and classname and methodname give the enclosing scope. States 0 to 4
        /// have dedicated branches, and any other value takes the general branch at the end. Each
        /// call builds a new dictionary.
        /// </summary>
        public Dictionary<string, INTELIDATA> GetIntellisenseData(int state, string file, string lastword, string classname , String methodname)
        {

            Dictionary<string, INTELIDATA> intelwindow = new Dictionary<string, INTELIDATA>();
            // State 0 lists every namespace of every loaded assembly once, with no dependence on
            // file.
            if (state == 0)
            {
                foreach (AssemblyIntellisenseData q in AID.Values)
                {
                    foreach (string z in q.NameSpaces)
                    {
                        if (intelwindow.ContainsKey(z) == false)
                        {
                            intelwindow.Add(z, new INTELIDATA("program " + z, z, z, 2, null, null));
                        }
                    }
                }
            }
            else if (state == 1)
            {
                // State 1 lists every class, interface and struct of all loaded assemblies. When
                // the file's includes contain a type's namespace, the short name is inserted.
                // Otherwise the full name is inserted and the Type is attached. With System.Text
                // included, StringBuilder inserts "StringBuilder"; without it, it inserts
                // "System.Text.StringBuilder".
                foreach (AssemblyIntellisenseData q in AID.Values)
                {
                    foreach (Type g in q.Classes.Keys)
                    {
                        // A file that was never parsed has no includes, so every type falls into
                        // the full-name form.
                        if (Reps.ContainsKey(file))
                        {
                            if (Reps[file].Includes.Contains(g.Namespace))
                            {
                                if (intelwindow.ContainsKey(g.Name) == false)
                                {
                                    intelwindow.Add(g.Name, new INTELIDATA("class " + g.Name, g.Name, g.ToString(), 0, null, null));
                                }
                            }
                            else
                            {
                                if (intelwindow.ContainsKey(g.Name) == false)
                                {
                                    intelwindow.Add(g.Name, new INTELIDATA("class " + g.Name, g.ToString(), g.Namespace, 0,g, null));
                                }
                            }
                        }
                        else
                        {
                            if (intelwindow.ContainsKey(g.Name) == false)
                            {
                                intelwindow.Add(g.Name, new INTELIDATA("class " + g.Name, g.ToString(), g.Namespace, 0,g, null));
                            }
                        }
                    }

                    // Interfaces follow the same include rule as classes but use index 8. A name
                    // already taken by a class is not replaced.
                    foreach (Type g in q.Interfaces.Keys)
                    {
                        if (Reps.ContainsKey(file))
                        {
                            if (Reps[file].Includes.Contains(g.Namespace))
                            {
                                if (intelwindow.ContainsKey(g.Name) == false)
                                {
                                    intelwindow.Add(g.Name, new INTELIDATA("interface " + g.Name, g.Name, g.ToString(), 8, null, null));
                                }
                            }
                            else
                            {
                                if (intelwindow.ContainsKey(g.Name) == false)
                                {
                                    intelwindow.Add(g.Name, new INTELIDATA("interface " + g.Name, g.ToString(), g.Namespace, 8, g, null));
                                }
                            }
                        }
                        else
                        {
                            if (intelwindow.ContainsKey(g.Name) == false)
                            {
                                intelwindow.Add(g.Name, new INTELIDATA("interface " + g.Name, g.ToString(), g.Namespace, 8, g, null));
                            }
                        }
                    }
                    foreach (Type g in q.Structs.Keys)
                    {
                        if (Reps.ContainsKey(file))
                        {
                            if (Reps[file].Includes.Contains(g.Namespace))
                            {
                                if (intelwindow.ContainsKey(g.Name) == false)
                                {
                                    intelwindow.Add(g.Name, new INTELIDATA("struct " + g.Name, g.Name, g.ToString(), 0, null, null));
                                }
                            }
                            else
                            {
                                if (intelwindow.ContainsKey(g.Name) == false)
                                {
                                    // For structs outside the included namespaces, the description
                                    // also uses the full name, which differs from the class and
                                    // interface branches.
                                    intelwindow.Add(g.Name, new INTELIDATA("struct " + g.ToString(), g.ToString(), g.Namespace, 0, g, null));
                                }
                            }
                        }
                        else
                        {
                            if (intelwindow.ContainsKey(g.Name) == false)
                            {
                                intelwindow.Add(g.Name, new INTELIDATA("struct " + g.ToString(), g.ToString(), g.Namespace, 0, g, null));
                            }
                        }
                    }
                }
            }
            else if (state == 2)
            {
                // A "self." chain in state 2 is resolved with assign set, so the result is a
                // single constructor entry for the type the chain ends in.
                if (lastword.StartsWith("self."))
                {
                    String[] ls = lastword.Split('.');
                    bool attach = false;
                    bool assign = true;
                    ReflectSelf(ls, file, ref intelwindow, ref attach, ref assign , classname);
                }
                else
                {
                    // A built-in keyword is first mapped to its System type name. Only types
                    // listed in an assembly's Enumerators are looked up here, so just enums found
                    // under that name are reflected.
                    if(DT.ContainsKey(lastword))
                    {
                        Dictionary<Type, byte> TYPES = FindEnumForWord(DT[lastword]);
                        foreach (KeyValuePair<Type, byte> i in TYPES)
                        {
                            ReflectType(i.Key, ref intelwindow);
                        }
                    }
                    else
                    {
                        Dictionary<Type, byte> TYPES = FindEnumForWord(lastword);
                        foreach (KeyValuePair<Type, byte> i in TYPES)
                        {
                            ReflectType(i.Key, ref intelwindow);
                        }
                    }

                    // When no enum matched, the keyword table is copied in and then, for a
                    // non-empty word, the types of every namespace the file includes.
                    if (intelwindow.Count == 0)
                    {
                        foreach (KeyValuePair<string, INTELIDATA> q in this.Intel)
                        {
                            intelwindow.Add(q.Key, q.Value);
                        }

                        if (string.IsNullOrEmpty(lastword) == false)
                        {

                            if (Reps.ContainsKey(file))
                            {
                                foreach (string q in Reps[file].Includes)
                                {
                                    foreach (AssemblyIntellisenseData w in AID.Values)
                                    {
                                        if (w.NameSpaces.Contains(q))
                                        {
                                            // GetIntellisenseForNS entries are keyed by their
                                            // short name, and the first one with a given name
                                            // wins.
                                            foreach (INTELIDATA g in GetIntellisenseForNS(q, w))
                                            {
                                                if (intelwindow.ContainsKey(g.target) == false)
                                                {
                                                    intelwindow.Add(g.target, g);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The keyword entries were already copied in, so this branch runs only
                            // when Intel is empty and no included namespace contributed anything.
                            if (intelwindow.Count == 0)
                            {
                                if (Reps.ContainsKey(file))
                                {
                                    foreach (CDA w in Reps[file].Classes)
                                    {

                                        // A parsed class named lastword contributes its members
                                        // marked both public and static, tagged with the namespace
                                        // "root".
                                        if (w.name == lastword)
                                        {
                                            foreach (MDA f in w.Methods)
                                            {
                                                // Modifiers is searched for the words "public" and
                                                // "static". A member must carry both to be listed.
                                                if (f.Modifiers.Contains("public") && f.Modifiers.Contains("static"))
                                                {
                                                    string x = "";
                                                    foreach (string y in f.Paramerters)
                                                    {
                                                        x += ", " + y;
                                                    }

                                                    if (x.Length > 0)
                                                    {
                                                        x = x.Remove(0, 1);
                                                    }

                                                    intelwindow.Add(f.name, new INTELIDATA(f.type, f.name + "(" + x + ")", "root", 1, null, null));
                                                }
                                            }
                                            foreach (IDA f in w.Properties)
                                            {
                                                if (f.Modifiers.Contains("public") && f.Modifiers.Contains("static"))
                                                {
                                                    intelwindow.Add(f.name, new INTELIDATA(f.type, f.name, "root", 4, null, null));
                                                }
                                            }
                                            foreach (IDA f in w.Fields)
                                            {
                                                if (f.Modifiers.Contains("public") && f.Modifiers.Contains("static"))
                                                {
                                                    intelwindow.Add(f.name, new INTELIDATA(f.type, f.name, "root", 3, null, null));
                                                }
                                            }
                                            foreach (IDA f in w.Events)
                                            {
                                                if (f.Modifiers.Contains("public") && f.Modifiers.Contains("static"))
                                                {
                                                    intelwindow.Add(f.name, new INTELIDATA(f.type, f.name, "root", 6, null, null));
                                                }
                                            }
                                        }
                                    }
                                    // Reflected types with the same simple name contribute their
                                    // events, public fields and public methods. Static and
                                    // instance methods are both listed here, and the method
                                    // description is just the name.
                                    Dictionary<Type, byte> TYPES = FindTypeSForWord(lastword);
                                    if (TYPES.Count > 0)
                                    {
                                        foreach (KeyValuePair<Type, byte> f in TYPES)
                                        {
                                            MemberIntellisenseData i = MemberIntellisenseData.Load(f.Key);
                                            foreach (EventInfo g in i.Events)
                                            {
                                                intelwindow.Add(g.Name, new INTELIDATA(g.Name, g.Name, f.Key.Namespace, 6, null, null));
                                            }
                                            foreach (FieldInfo g in i.Fields)
                                            {
                                                if (g.IsPublic)
                                                {
                                                    intelwindow.Add(g.Name, new INTELIDATA(g.Name, g.Name, f.Key.Namespace, 6, null, null));
                                                }
                                            }
                                            foreach (KeyValuePair<MethodInfo, ParameterInfo[]> g in i.Methods)
                                            {
                                                if (g.Key.IsPublic)
                                                {

                                                    string parameters = "";
                                                    foreach (ParameterInfo parameter in g.Value)
                                                    {
                                                        parameters += ", " + parameter.ToString();
                                                    }

                                                    if (parameters.Length > 0)
                                                    {
                                                        parameters = parameters.Remove(0, 1);
                                                    }
                                                    intelwindow.Add(g.Key.Name, new INTELIDATA(g.Key.Name, g.Key.Name + "(" + parameters + ")", f.Key.Namespace, 1, null, null));
                                                }
                                            }
                                        }


                                    }
                                }
                                else
                                {
                                    // Without a parse report for the file, only reflected types
                                    // named lastword can contribute.
                                    Dictionary<Type, byte> TYPES = FindTypeSForWord(lastword);
                                    if (TYPES.Count > 0)
                                    {
                                        foreach (KeyValuePair<Type, byte> f in TYPES)
                                        {
                                            MemberIntellisenseData i = MemberIntellisenseData.Load(f.Key);
                                            foreach (EventInfo g in i.Events)
                                            {
                                                intelwindow.Add(g.Name, new INTELIDATA(g.Name, g.Name, f.Key.Namespace, 6, null, null));
                                            }
                                            foreach (FieldInfo g in i.Fields)
                                            {
                                                if (g.IsPublic)
                                                {
                                                    intelwindow.Add(g.Name, new INTELIDATA(g.Name, g.Name, f.Key.Namespace, 6, null, null));
                                                }
                                            }
                                            foreach (KeyValuePair<MethodInfo, ParameterInfo[]> g in i.Methods)
                                            {
                                                if (g.Key.IsPublic)
                                                {
                                                    string parameters = "";
                                                    foreach (ParameterInfo parameter in g.Value)
                                                    {
                                                        parameters += ", " + parameter.ToString();
                                                    }
                                                    if (parameters.Length > 0)
                                                    {
                                                        parameters = parameters.Remove(0, 1);
                                                    }
                                                    intelwindow.Add(g.Key.Name, new INTELIDATA(g.Key.Name, g.Key.Name + "(" + parameters + ")", f.Key.Namespace, 1, null, null));
                                                }
                                            }
                                        }


                                    }
                                }
                            }

                        }
                    }
                }
            }
            else if (state == 3)
            {
                // State 3 finds the declared type of a source event named lastword. The last match
                // across all parsed classes wins, and type stays "" when none matches.
                String type = "";
                if (Reps.ContainsKey(file))
                {
                    foreach (CDA q in Reps[file].Classes)
                    {

                        foreach (IDA w in q.Events)
                        {
                            if (w.name == lastword)
                            {
                                type = w.type;
                            }
                        }
                    }
                }
                // Every loaded delegate whose simple name equals that type becomes an entry keyed
                // by its full name. Same-named delegates in different namespaces therefore appear
                // separately.
                List<Type> delt = FindDelegateForWord(type);
                foreach (Type qx in delt)
                {
                    if (intelwindow.ContainsKey(qx.ToString()) == false)
                    {
                        intelwindow.Add(qx.ToString(), new INTELIDATA(qx.ToString(), qx.ToString(), qx.Namespace, 7, qx, null));
                    }
                }
                // When no delegate was found, lastword is treated as a chain and resolved in
                // attach mode, ending in a handler-creation entry.
                if (intelwindow.Count == 0)
                {
                    String[] ls = lastword.Split('.');
                    bool attach = true;
                    bool assign = false;
                    ReflectSelf(ls, file, ref intelwindow, ref attach, ref assign, classname);
                }
            }
            else if (state == 4)
            {
                // A bare "self" or "mybase" lists every member of every parsed class in the file,
                // then the reflected members of each class's base type. Both words give the same
                // list.
                if (lastword == "self" || lastword == "mybase")
                {
                    if (Reps.ContainsKey(file))
                    {
                        foreach (CDA q in Reps[file].Classes)
                        {

                            foreach (IDA w in q.Fields)
                            {
                                if (intelwindow.ContainsKey(w.name) == false)
                                {
                                    // Source members are described only by name and tagged with
                                    // the file's namespace. Their declared types are not shown.
                                    intelwindow.Add(w.name, new INTELIDATA(w.name, w.name, Reps[file].NameSpace, 3, null, null));
                                }
                            }
                            foreach (IDA w in q.Events)
                            {
                                if (intelwindow.ContainsKey(w.name) == false)
                                {
                                    intelwindow.Add(w.name, new INTELIDATA(w.name, w.name, Reps[file].NameSpace, 6, null, null));
                                }
                            }
                            foreach (MDA w in q.Methods)
                            {
                                if (intelwindow.ContainsKey(w.name) == false)
                                {
                                    intelwindow.Add(w.name, new INTELIDATA(w.name, w.name, Reps[file].NameSpace, 1, null, null));
                                }
                            }
                            foreach (IDA w in q.Properties)
                            {
                                if (intelwindow.ContainsKey(w.name) == false)
                                {
                                    intelwindow.Add(w.name, new INTELIDATA(w.name, w.name, Reps[file].NameSpace, 4, null, null));
                                }
                            }

                            // Source members were added first, so a source member hides a
                            // reflected base member with the same name.
                            Dictionary<Type, byte> pk = FindTypeSForWord(q.basetype);
                            foreach (KeyValuePair<Type, byte> w in pk)
                            {
                                ReflectType(w.Key, ref intelwindow);
                            }
                        }
                        // The early return applies only when the file has a report. Otherwise
                        // execution falls through, and "self" is handled as a chain below.
                        return intelwindow;
                    }
                }
                // A chain beginning with "self" lists the members of the type the chain resolves
                // to.
                if (lastword.StartsWith("self"))
                {
                    String[] ls = lastword.Split('.');
                    bool attach = false;
                    bool assign = false;
                    ReflectSelf(ls, file, ref intelwindow, ref attach, ref assign , classname);
                }
                else
                {
                    // Each assembly is examined in turn. One that defines lastword as a namespace
                    // adds that namespace's types. Otherwise the word is looked up as a type name
                    // across all assemblies.
                    foreach (AssemblyIntellisenseData i in AID.Values)
                    {
                        if (i.NameSpaces.Contains(lastword))
                        {
                            foreach (INTELIDATA g in GetIntellisenseForNS(lastword, i))
                            {
                                if (intelwindow.ContainsKey(g.target) == false)
                                {
                                    intelwindow.Add(g.target, g);
                                }
                            }
                        }
                        else
                        {
                            // FindTypeSForWord scans every assembly, not just the current one. The
                            // same types can therefore be found again for each assembly that lacks
                            // the namespace.
                            Dictionary<Type, byte> Types = FindTypeSForWord(lastword);
                            foreach (Type tp in Types.Keys)
                            {
                                if (tp.IsEnum)
                                {
                                    // An enum word lists its value names. "value " is followed by
                                    // the full type name and the value, and the inserted text is
                                    // just the value name.
                                    String[] z = Enum.GetNames(tp);
                                    foreach (String q in z)
                                    {
                                        if (intelwindow.ContainsKey(q) == false)
                                        {
                                            intelwindow.Add(q, new INTELIDATA("value " + tp.ToString() + "." + q, q, tp.Namespace, 3, tp, null));
                                        }
                                    }
                                }
                                else
                                {
                                    // Other types offer their static members, as in Math.Max or
                                    // String.Format.
                                    ReflectStaticType(tp, ref intelwindow);
                                }
                            }
                        }

                        // This check runs once per assembly. The class and local-variable
                        // fallbacks therefore apply only while nothing has been found so far.
                        if (intelwindow.Count == 0)
                        {
                            foreach (Type q in i.Classes.Keys)
                            {

                                if (q.Name == lastword)
                                {
                                    // A class in this assembly named lastword offers its public
                                    // instance members. This covers a word that names a type but
                                    // is used like an instance.
                                    foreach (KeyValuePair<MethodInfo, ParameterInfo[]> f in i.Classes[q].Methods)
                                    {
                                        if (f.Key.IsPublic && f.Key.IsStatic == false)
                                        {
                                            string parameters = "";
                                            foreach (ParameterInfo parameter in f.Value)
                                            {
                                                parameters += ", " + parameter.ToString();
                                            }

                                            if (parameters.Length > 0)
                                            {
                                                parameters = parameters.Remove(0, 1);
                                            }
                                            if (intelwindow.ContainsKey(f.Key.Name) == false)
                                            {
                                                intelwindow.Add(f.Key.Name, new INTELIDATA(f.Key.Name, f.Key.Name + "(" + parameters + ")", q.Namespace, 1, null, null));
                                            }
                                        }
                                    }
                                    foreach (EventInfo f in i.Classes[q].Events)
                                    {
                                        if (intelwindow.ContainsKey(f.Name) == false)
                                        {
                                            intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, q.Namespace, 6, q, null));
                                        }
                                    }
                                    foreach (FieldInfo f in i.Classes[q].Fields)
                                    {
                                        if (f.IsPublic)
                                        {
                                            if (intelwindow.ContainsKey(f.Name) == false && f.IsStatic == false)
                                            {
                                                intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, q.Namespace, 3, q, null));
                                            }
                                        }
                                    }
                                    foreach (PropertyInfo f in i.Classes[q].Properties)
                                    {
                                        if (intelwindow.ContainsKey(f.Name) == false)
                                        {
                                            intelwindow.Add(f.Name, new INTELIDATA(f.Name, f.Name, q.Namespace, 4, q, null));
                                        }
                                    }
                                }
                            }
                            // The word may also be a local variable or parameter of the current
                            // method. Its declared type is resolved and reflected as an instance.
                            if (Reps.ContainsKey(file))
                            {
                                foreach (CDA q in Reps[file].Classes)
                                {
                                    if (q.name == classname)
                                    {
                                        foreach (MDA ci in q.Methods)
                                        {
                                            if (ci.name == methodname)
                                            {
                                                foreach (KeyValuePair<string, string> qi in ci.LocalVars)
                                                {
                                                    if (lastword == qi.Key)
                                                    {

                                                        Dictionary<Type, byte> types = FindTypeSForWord(qi.Value);
                                                        if (types.Count > 0)
                                                        {
                                                            foreach (Type tp in types.Keys)
                                                            {
                                                                ReflectType(tp, ref intelwindow);
                                                            }
                                                        }
                                                    }
                                                }
                                                // Each parameter entry is expected to be "type name"
                                                // with one space. "Int32 count" gives type "Int32"
                                                // for the word "count". An entry without a space
                                                // throws IndexOutOfRangeException.
                                                foreach (string qix in ci.Paramerters)
                                                {
                                                    if (lastword == qix.Split(' ')[1])
                                                    {

                                                        Dictionary<Type, byte> types = FindTypeSForWord(qix.Split(' ')[0]);
                                                        if (types.Count > 0)
                                                        {
                                                            foreach (Type tp in types.Keys)
                                                            {
                                                                ReflectType(tp, ref intelwindow);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }            
            else
            {
                 
                // The general state starts from every keyword, then adds what the file's scope
                // makes visible. Names already present are kept.
                foreach (KeyValuePair<string, INTELIDATA> q in this.Intel)
                {
                    intelwindow.Add(q.Key, q.Value);
                }

                if (Reps.ContainsKey(file))
                {
                    // For each include, every assembly that defines the namespace contributes that
                    // namespace's types, keyed by short name.
                    foreach (string q in Reps[file].Includes)
                    {
                        foreach (AssemblyIntellisenseData w in AID.Values)
                        {
                            if (w.NameSpaces.Contains(q))
                            {
                                foreach (INTELIDATA g in GetIntellisenseForNS(q, w))
                                {
                                    if (intelwindow.ContainsKey(g.target) == false)
                                    {
                                        intelwindow.Add(g.target, g);
                                    }
                                }
                            }
                        }
                    }
                    // All namespace names are added as well, but only when the file has a parse
                    // report.
                    foreach (AssemblyIntellisenseData w in AID.Values)
                    {
                        foreach (string q in w.NameSpaces)
                        {
                            if (intelwindow.ContainsKey(q) == false)
                            {
                                intelwindow.Add(q, new INTELIDATA("program " + q, q, q, 2, null, null));
                            }
                        }
                    }
                }
                if (Reps.ContainsKey(file))
                {
                    foreach (CDA q in Reps[file].Classes)
                    {
                        // Only the class named classname contributes its public static members,
                        // and only the method named methodname contributes its locals and
                        // parameters.
                        if (q.name == classname)
                        {
                            foreach (MDA f in q.Methods)
                            {
                                if (f.Modifiers.Contains("public") && f.Modifiers.Contains("static"))
                                {
                                    string x = "";
                                    foreach (string y in f.Paramerters)
                                    {
                                        x += ", " + y;
                                    }

                                    if (x.Length > 0)
                                    {
                                        x = x.Remove(0, 1);
                                    }

                                    if (intelwindow.ContainsKey(f.name) == false)
                                    {
                                        // Method entries here show the return type, name and
                                        // parameters in the description and insert "name( )".
                                        intelwindow.Add(f.name, new INTELIDATA(f.type + " " + f.name + "(" + x + ")", f.name + "( )", "root", 1, null, null));
                                    }
                                }
                                // This check is separate from the static test above, so locals and
                                // parameters are added for the current method whether or not it is
                                // static.
                                if (f.name == methodname)
                                {
                                    foreach (KeyValuePair<String, String> qi in f.LocalVars)
                                    {
                                        if (intelwindow.ContainsKey(qi.Key) == false)
                                        {
                                            // A local variable's description is "type name". Its
                                            // key is the bare name, so a keyword or type with that
                                            // name added earlier keeps its place.
                                            intelwindow.Add(qi.Key, new INTELIDATA(qi.Value + " " + qi.Key, qi.Key, "root", 3, null, null));
                                        }
                                    }
                                    foreach (string qi in f.Paramerters)
                                    {
                                        // Parameters use the same "type name" split as in state 4
                                        // and need a space in each entry.
                                        if (intelwindow.ContainsKey(qi.Split(' ')[1]) == false)
                                        {
                                            intelwindow.Add(qi.Split(' ')[1], new INTELIDATA(qi.Split(' ')[0] + " " + qi.Split(' ')[1], qi.Split(' ')[1], "root", 3, null, null));
                                        }
                                    }
                                }
                            }
                            foreach (IDA f in q.Properties)
                            {
                                if (f.Modifiers.Contains("public") && f.Modifiers.Contains("static"))
                                {
                                    if (intelwindow.ContainsKey(f.name) == false)
                                    {
                                        intelwindow.Add(f.name, new INTELIDATA(f.type, f.name, "root", 4, null, null));
                                    }
                                }
                            }
                            foreach (IDA f in q.Fields)
                            {
                                if (f.Modifiers.Contains("public") && f.Modifiers.Contains("static"))
                                {
                                    if (intelwindow.ContainsKey(f.name) == false)
                                    {
                                        intelwindow.Add(f.name, new INTELIDATA(f.type, f.name, "root", 3, null, null));
                                    }
                                }
                            }
                            foreach (IDA f in q.Events)
                            {
                                if (f.Modifiers.Contains("public") && f.Modifiers.Contains("static"))
                                {
                                    if (intelwindow.ContainsKey(f.name) == false)
                                    {
                                        intelwindow.Add(f.name, new INTELIDATA(f.type, f.name, "root", 6, null, null));
                                    }
                                }
                            }

                        }
                    }
                    // Types named lastword then add their events, public fields and public
                    // methods. Method names already present are skipped.
                    Dictionary<Type, byte> TYPES = FindTypeSForWord(lastword);
                    if (TYPES.Count > 0)
                    {
                        foreach (KeyValuePair<Type, byte> f in TYPES)
                        {
                            MemberIntellisenseData i = MemberIntellisenseData.Load(f.Key);
                            foreach (EventInfo g in i.Events)
                            {
                                intelwindow.Add(g.Name, new INTELIDATA(g.Name, g.Name, f.Key.Namespace, 6, null, null));
                            }
                            foreach (FieldInfo g in i.Fields)
                            {
                                if (g.IsPublic)
                                {
                                    intelwindow.Add(g.Name, new INTELIDATA(g.Name, g.Name, f.Key.Namespace, 6, null, null));
                                }
                            }
                            foreach (KeyValuePair<MethodInfo, ParameterInfo[]> g in i.Methods)
                            {
                                if (g.Key.IsPublic)
                                {
                                    string parameters = "";
                                    foreach (ParameterInfo parameter in g.Value)
                                    {
                                        parameters += ", " + parameter.ToString();
                                    }
                                    if (parameters.Length > 0)
                                    {
                                        parameters = parameters.Remove(0, 1);
                                    }
                                    if (intelwindow.ContainsKey(g.Key.Name) == false)
                                    {
                                        intelwindow.Add(g.Key.Name, new INTELIDATA(g.Key.Name, g.Key.Name + "(" + parameters + ")", f.Key.Namespace, 1, null, null));
                                    }
                                }
                            }
                        }


                    }
                }
                else
                {
                    // Without a parse report for the file, only keywords and types named lastword
                    // are offered.
                    Dictionary<Type, byte> TYPES = FindTypeSForWord(lastword);
                    if (TYPES.Count > 0)
                    {
                        foreach (KeyValuePair<Type, byte> f in TYPES)
                        {
                            MemberIntellisenseData i = MemberIntellisenseData.Load(f.Key);
                            foreach (EventInfo g in i.Events)
                            {
                                intelwindow.Add(g.Name, new INTELIDATA(g.Name, g.Name, f.Key.Namespace, 6, null, null));
                            }
                            foreach (FieldInfo g in i.Fields)
                            {
                                if (g.IsPublic)
                                {
                                    intelwindow.Add(g.Name, new INTELIDATA(g.Name, g.Name, f.Key.Namespace, 6, null, null));
                                }
                            }
                            foreach (KeyValuePair<MethodInfo, ParameterInfo[]> g in i.Methods)
                            {
                                if (g.Key.IsPublic)
                                {
                                    string parameters = "";
                                    foreach (ParameterInfo parameter in g.Value)
                                    {
                                        parameters += ", " + parameter.ToString();
                                    }
                                    if (parameters.Length > 0)
                                    {
                                        parameters = parameters.Remove(0, 1);
                                    }
                                    if (intelwindow.ContainsKey(g.Key.Name) == false)
                                    {
                                        // Unlike the parsed-file branch, the method description
                                        // here includes the parameter list.
                                        intelwindow.Add(g.Key.Name, new INTELIDATA(g.Key.Name + "(" + parameters + ")", g.Key.Name + "( )", f.Key.Namespace, 1, null, null));
                                    }
                                }
                            }
                        }


                    }
                }
            }
            return intelwindow;
        }
        /// <summary>
        /// Returns the types declared directly in namespace ns of one assembly, in the order
        /// structs, classes, interfaces, delegates. Each carries its short name as target and its
        /// Type. A type in a nested namespace does not match, because Namespace must equal ns
        /// exactly.
        /// </summary>
        public List<INTELIDATA> GetIntellisenseForNS(string ns, AssemblyIntellisenseData aid)
        {
            List<INTELIDATA> intelwindow = new List<INTELIDATA>();

            foreach (Type q in aid.Structs.Keys)
            {
                if (q.Namespace == ns)
                {
                    intelwindow.Add(new INTELIDATA(q.ToString(), q.Name, ns, 0, q, null));
                }
            }
            foreach (Type q in aid.Classes.Keys)
            {
                if (q.Namespace == ns)
                {
                    intelwindow.Add(new INTELIDATA(q.ToString(), q.Name, ns, 0, q, null));
                }
            }
            foreach (Type q in aid.Interfaces.Keys)
            {
                if (q.Namespace == ns)
                {
                    intelwindow.Add(new INTELIDATA(q.ToString(), q.Name, ns, 8, q, null));
                }
            }
            foreach (Type q in aid.Delegates.Keys)
            {
                if (q.Namespace == ns)
                {
                    intelwindow.Add(new INTELIDATA(q.ToString(), q.Name, ns, 7, q, null));
                }
            }
            return intelwindow;
        }

        /// <summary>
        /// Finds every loaded type whose simple name equals lastword. A built-in keyword is
        /// answered directly from DT with one System type, and the assemblies are not searched. The
        /// byte values (0, 8, 5, 7) depend on which list held the type. Callers in this class read
        /// only the keys.
        /// </summary>
        public Dictionary<Type , byte> FindTypeSForWord(string lastword)
        {
            if (DT.ContainsKey(lastword))
            {
                lastword = DT[lastword];
                // Type.GetType resolves these System names from the core library, so "real" gives
                // System.Double.
                return new Dictionary<Type, byte>() { {Type.GetType("System."+lastword) , 0} };
            }
            Dictionary<Type, byte> types = new Dictionary<Type, byte>();
            // Names are matched without namespace, so two types called "Timer" from different
            // namespaces or assemblies both appear in the result.
            foreach (AssemblyIntellisenseData w in AID.Values)
            {
                foreach (Type q in w.Classes.Keys)
                {
                    if (q.Name == lastword)
                    {
                        types.Add(q, 0);
                    }
                }
                foreach (Type q in w.Structs.Keys)
                {
                    if (q.Name == lastword)
                    {
                        types.Add(q, 0);
                    }
                }
                foreach (Type q in w.Interfaces.Keys)
                {
                    if (q.Name == lastword)
                    {
                        types.Add(q, 8);
                    }
                }
                // Enums are read from the Enumerators dictionary, whose values hold their member
                // data. Only the keys are used here.
                foreach (KeyValuePair<Type, MemberIntellisenseData> q in w.Enumerators)
                {
                    if (q.Key.Name == lastword)
                    {
                        types.Add(q.Key, 5);
                    }
                }

                foreach (Type q in w.Delegates.Keys)
                {
                    if (q.Name == lastword)
                    {
                        types.Add(q, 0);
                    }
                }
                foreach (Type q in w.Others.Keys)
                {
                    if (q.Name == lastword)
                    {
                        types.Add(q, 7);
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// Like FindTypeSForWord but limited to enums. Every match gets the byte 5, and a word that
        /// names no enum gives an empty dictionary.
        /// </summary>
        public Dictionary<Type, byte> FindEnumForWord(string lastword)
        {
            Dictionary<Type, byte> types = new Dictionary<Type, byte>();
            foreach (AssemblyIntellisenseData w in AID.Values)
            {
                foreach (KeyValuePair<Type, MemberIntellisenseData> q in w.Enumerators)
                {
                    if (q.Key.Name == lastword)
                    {
                        types.Add(q.Key, 5);
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// Returns every loaded delegate with this simple name, in assembly order. An empty or
        /// unknown word gives an empty list.
        /// </summary>
        public List<Type> FindDelegateForWord(string lastword)
        {
            List<Type> types = new List<Type>();
            foreach (AssemblyIntellisenseData w in AID.Values)
            {
                foreach (Type q in w.Delegates.Keys)
                {
                    if (q.Name == lastword)
                    {
                        types.Add(q);
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// The image list comes from the main form, so the completion window and the form share the
        /// same images.
        /// </summary>
        public ImageList ImageList
        {
            get
            {
                return mainForm.imageList1;
            }
        }

		public string PreSelection
		{
			get {
                // Returning null tells the window that no text is preselected.
                return null;
			}
		}

		public int DefaultIndex
		{
			get {
				// -1 means no entry is selected by default when the list opens.
				return -1;
			}
		}

		/// <summary>
		/// Letters, digits and underscores extend the word being completed. Characters in keys
		/// commit the selected entry. Every other character yields Bgeneral.
		/// </summary>
		public CompletionDataProviderKeyResult ProcessKey(char key)
		{
            if (char.IsLetterOrDigit(key) || key == '_')
            {
               
                return CompletionDataProviderKeyResult.NormalKey;
            }
            if (keys.Contains(key))
            {
                return CompletionDataProviderKeyResult.InsertionKey;
            }
            return CompletionDataProviderKeyResult.Bgeneral;
		}
		
		public bool InsertAction(ICompletionData data, TextArea textArea, int insertionOffset, char key)
		{
            // The caret is moved to the insertion offset first, so the entry's own InsertAction
            // writes at the start of the word being replaced.
            textArea.Caret.Position = textArea.Document.OffsetToPosition(insertionOffset);
			return data.InsertAction(textArea, key);
		}

        /// <summary>
        /// Converts a raw index byte into the IntellisenseData enum by a plain cast. Values outside
        /// the enum's defined members are not rejected.
        /// </summary>
        public IntellisenseData gettype(byte type)
        {
            return (IntellisenseData)type;
        }

        /// <summary>
        /// Builds the entries for the window. It gets the dictionary for the requested state, then
        /// keeps only the keys that begin with word, ignoring case. With word "str", both "String"
        /// and "StringBuilder" pass. A null or empty word keeps every entry.
        /// </summary>
        public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped, int type , String word , String lastword , String classname , String methodname)
        {
            // The type parameter is passed straight through as GetIntellisenseData's state, so it
            // chooses which lookup branch runs.
            Dictionary<string, INTELIDATA> a = GetIntellisenseData(type, fileName, lastword , classname , methodname);
            List<ICompletionData> list = new List<ICompletionData>();

            foreach (KeyValuePair<string, INTELIDATA> q in a)
            {
                if (word != null && word != "")
                {
                    if (q.Key.ToLower().StartsWith(word.ToLower()))
                    {
                        // Each item carries the key as its text, plus the description, index and
                        // target taken from its INTELIDATA.
                        list.Add(new DefaultCompletionData(q.Key, q.Value.Description, q.Value.index, q.Value.target));
                    }
                }
                else
                {
                    list.Add(new DefaultCompletionData(q.Key, q.Value.Description, q.Value.index, q.Value.target));
                }
            }
            return list.ToArray();
        }
    }
}
