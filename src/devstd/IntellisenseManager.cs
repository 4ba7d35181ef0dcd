/*
 * Builds code-completion data from source files and offers small tests on an editor line and
 * cursor position. DecodeSourceFile reads a file, parses it with ALParser and, if parsing
 * succeeds, walks the tree twice: FetchNode fills the report with using entries, interfaces,
 * classes and delegates, and FetchNodeForNS then sets its namespace. Classes descend through
 * FetchSubNode into the Detect helpers for fields, events, methods and properties, and those
 * rebuild type and member names with the FetchAndCollectIdentifiers walkers. The walkers read the
 * shared NT list, so Initialize should run before decoding or built-in type keywords are dropped
 * from the collected type strings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Irony.Parsing;
using ALParser;

namespace devstd
{

    /// <summary>
    /// Stateless except for NT: all members are static, and every tree walk is a recursive
    /// depth-first pass that matches nodes by the string form of their grammar term.
    /// </summary>
    public class IntellisenseManager
    {

      
        /// <summary>
        /// Grammar term names of built-in type keywords, filled by Initialize; while it is empty,
        /// the identifier walkers skip these keyword tokens instead of appending them.
        /// </summary>
        private static List<string> NT = new List<string>();


     
        #region DecodeNodes
        /// <summary>
        /// Depth-first, it appends the token text of Identifier, NT keyword and dot nodes with no
        /// separator and descends into every other node, so a qualified name such as System.IO
        /// comes back as "System.IO". Leaf nodes of other terms have no children and add nothing.
        /// </summary>
        private static void FetchAndCollectIdentifiers(StringBuilder sb, ParseTreeNode nod)
        {
            foreach (ParseTreeNode nodChld in nod.ChildNodes)
            {
                if (nodChld.Term.ToString() == "Identifier")
                {
                    sb.Append(nodChld.Token.ValueString);
                }
                else if (NT.Contains(nodChld.Term.ToString()))
                {
                    sb.Append(nodChld.Token.ValueString);
                }
                else if (nodChld.Term.ToString() == "dot")
                {
                    sb.Append(nodChld.Token.ValueString);
                }
                else
                {
                    FetchAndCollectIdentifiers(sb, nodChld);
                }
            }
        }
        /// <summary>
        /// Same walk as FetchAndCollectIdentifiers, but identifiers and keywords get a trailing
        /// space while dots do not. A parameter "integer x" therefore yields "integer x " with a
        /// trailing space.
        /// </summary>
        private static void FetchAndCollectIdentifiersForMethod(StringBuilder sb, ParseTreeNode nod)
        {
            foreach (ParseTreeNode nodChld in nod.ChildNodes)
            {
                if (nodChld.Term.ToString() == "Identifier")
                {
                    sb.Append(nodChld.Token.ValueString + " ");
                }
                else if (NT.Contains(nodChld.Term.ToString()))
                {
                    sb.Append(nodChld.Token.ValueString + " ");
                }
                else if (nodChld.Term.ToString() == "dot")
                {
                    sb.Append(nodChld.Token.ValueString);
                }
                else
                {
                    FetchAndCollectIdentifiersForMethod(sb, nodChld);
                }
            }
        }
        /// <summary>
        /// Walks a method body and records one name/type pair per declaration_statement in
        /// method.LocalVars. A declaration_statement node is not descended into further, and when a
        /// name is already present the first type seen is kept.
        /// </summary>
        private static void DetectLocalVars(ParseTreeNode node, ref MDA method)
        {

            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                if (nod.Term.ToString() == "declaration_statement")
                {
                    if (nod.ChildNodes.Count > 0)
                    {
                        // The first child of the declaration holds the type and declarator nodes
                        // that the inner loop scans.
                        if (nod.ChildNodes[0].ChildNodes.Count >0)
                        {
                            string typ = "";
                            string name = "";
                            foreach (ParseTreeNode nodchld in nod.ChildNodes[0].ChildNodes)
                            {
                                if (nodchld.Term.ToString() == "local_variable_type")
                                {
                                    StringBuilder sb = new StringBuilder();

                                    if (nodchld.ChildNodes.Count > 0)
                                    {
                                        FetchAndCollectIdentifiers(sb, nodchld);
                                    }
                                    typ = sb.ToString();
                                }
                                else if (nodchld.Term.ToString() == "local_variable_declarators")
                                {
                                    StringBuilder sb = new StringBuilder();

                                    if (nodchld.ChildNodes.Count > 0)
                                    {
                                        // FindTokenAndGetText returns the text of the first token
                                        // in the declarator subtree, so in a declaration listing
                                        // several variables only the first name is recorded.
                                        sb.Append(nodchld.FindTokenAndGetText());
                                    }
                                    name = sb.ToString();
                                }
                            }
                            if (!method.LocalVars.ContainsKey(name))
                            {
                                method.LocalVars.Add(name, typ);
                            }
                        }
                    }
                }
                else
                {
                    DetectLocalVars(nod, ref method);
                }
            }
        }
        /// <summary>
        /// Reads modifiers, the declared name and the type of a field declaration from its direct
        /// children only. Any exception, such as member_header having fewer than two children,
        /// propagates up to DecodeSourceFile's catch.
        /// </summary>
        private static IDA DetectField(ParseTreeNode node)
        {
            IDA d = new IDA();
            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                if (nod.Term.ToString() == "member_header")
                {
                    // Child 1 of member_header is taken as the modifier list, and the token of
                    // each modifier's first child supplies its text.
                    if (nod.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        foreach (ParseTreeNode chld in nod.ChildNodes[1].ChildNodes)
                        {
                            d.Modifiers.Add(chld.ChildNodes[0].Token.ValueString);
                        }
                    }

                }
                else if (nod.Term.ToString() == "variable_declarators")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        // As with locals, only the first declared name is kept when a field
                        // declaration lists several variables.
                        sb.Append(nod.FindTokenAndGetText());
                    }
                    d.name = sb.ToString();
                }
                else if (nod.Term.ToString() == "type_ref")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    d.type = sb.ToString();
                }
            }
            return d;
        }
        /// <summary>
        /// Same shape as DetectField, but the name comes from qual_name_with_targs and is rebuilt
        /// from identifiers and dots.
        /// </summary>
        private static IDA DetectProperty(ParseTreeNode node)
        {
            IDA d = new IDA();
            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                if (nod.Term.ToString() == "member_header")
                {
                    if (nod.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        foreach (ParseTreeNode chld in nod.ChildNodes[1].ChildNodes)
                        {
                            d.Modifiers.Add(chld.ChildNodes[0].Token.ValueString);
                        }
                    }

                }
                else if (nod.Term.ToString() == "qual_name_with_targs")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    d.name = sb.ToString();
                }
                else if (nod.Term.ToString() == "type_ref")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    d.type = sb.ToString();
                }
            }
            return d;
        }
        /// <summary>
        /// The name is built from every identifier under event_body, so a body holding several
        /// identifiers yields them run together.
        /// </summary>
        private static IDA DetectEvent(ParseTreeNode node)
        {
            IDA d = new IDA();
            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                if (nod.Term.ToString() == "member_header")
                {
                    if (nod.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        foreach (ParseTreeNode chld in nod.ChildNodes[1].ChildNodes)
                        {
                            d.Modifiers.Add(chld.ChildNodes[0].Token.ValueString);
                        }
                    }

                }
                else if (nod.Term.ToString() == "event_body")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    d.name = sb.ToString();
                }
                else if (nod.Term.ToString() == "type_ref")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    d.type = sb.ToString();
                }
            }
            return d;
        }
        /// <summary>
        /// Builds an MDA from a method declaration: modifiers, name, return type, one string per
        /// formal parameter and, from the body, the local variables.
        /// </summary>
        private static MDA DetectMethod(ParseTreeNode node)
        {
            MDA d = new MDA();
            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                if (nod.Term.ToString() == "member_header")
                {
                    if (nod.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        foreach (ParseTreeNode chld in nod.ChildNodes[1].ChildNodes)
                        {
                            d.Modifiers.Add(chld.ChildNodes[0].Token.ValueString);
                        }
                    }

                }
                else if (nod.Term.ToString() == "qual_name_with_targs")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    d.name = sb.ToString();
                }
                else if (nod.Term.ToString() == "type_ref")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    d.type = sb.ToString();
                }
                else if (nod.Term.ToString() == "formal_parameter_list_par")
                {
                    if (nod.ChildNodes.Count > 0)
                    {
                        if (nod.ChildNodes[0].ChildNodes.Count > 0)
                        {
                            // The parameter nodes sit three levels below
                            // formal_parameter_list_par. Each guard above stops the descent when a
                            // level is empty, as in a method with no parameters.
                            if (nod.ChildNodes[0].ChildNodes[0].ChildNodes.Count > 0)
                            {
                                foreach (ParseTreeNode chld in nod.ChildNodes[0].ChildNodes[0].ChildNodes)
                                {
                                    StringBuilder sb = new StringBuilder();

                                    if (nod.ChildNodes.Count > 0)
                                    {
                                        // Each parameter becomes a "type name " string because
                                        // this walker separates words with spaces.
                                        FetchAndCollectIdentifiersForMethod(sb, chld);
                                    }
                                    d.Paramerters.Add(sb.ToString());
                                    sb.Length = 0;
                                }
                            }

                        }
                    }
                }
                else if (nod.Term.ToString() == "method_body")
                {

                    // MDA is passed by ref so DetectLocalVars adds straight into this method's
                    // LocalVars.
                    DetectLocalVars(nod, ref d);

                }
            }
            return d;
        }
        /// <summary>
        /// Member bodies are not read here; only modifiers and the identifier name are taken, and
        /// the type is fixed to "interface".
        /// </summary>
        private static IDA DetectInterface(ParseTreeNode node)
        {
            IDA c = new IDA();

            c.type = "interface";
            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                if (nod.Term.ToString() == "member_header")
                {
                    if (nod.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        foreach (ParseTreeNode chld in nod.ChildNodes[1].ChildNodes)
                        {
                            c.Modifiers.Add(chld.ChildNodes[0].Token.ValueString);
                        }
                    }

                }
                else if (nod.Term.ToString() == "Identifier")
                {

                    c.name = nod.Token.ValueString;

                }

            }
            return c;
        }
        /// <summary>
        /// Each child of the using-directives node becomes one entry built from its identifiers and
        /// dots, giving for example "System.Text".
        /// </summary>
        private static List<string> DetectInclude(ParseTreeNode node)
        {
            List<string> c = new List<string>();


            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                StringBuilder sb = new StringBuilder();

                if (node.ChildNodes.Count > 0)
                {
                    FetchAndCollectIdentifiers(sb, nod);
                }
                c.Add(sb.ToString());
            }
            return c;
        }
        /// <summary>
        /// Besides modifiers and name, it stores the concatenated identifiers of the bases part as
        /// one basetype string, so two bases A and B become "AB".
        /// </summary>
        private static CDA DetectClass(ParseTreeNode node)
        {
            CDA c = new CDA();
            c.type = "class";
            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                if (nod.Term.ToString() == "member_header")
                {
                    if (nod.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        foreach (ParseTreeNode chld in nod.ChildNodes[1].ChildNodes)
                        {
                            c.Modifiers.Add(chld.ChildNodes[0].Token.ValueString);
                        }
                    }

                }
                else if (nod.Term.ToString() == "Identifier")
                {

                    c.name = nod.Token.ValueString;

                }
                else if (nod.Term.ToString() == "bases_opt")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    c.basetype = sb.ToString();
                }
                else if (nod.Term.ToString() == "class_body")
                {
                    // FetchSubNode recurses through the whole body, so members of any class nested
                    // inside are also recorded on this CDA.
                    FetchSubNode(nod, ref c);
                }
            }
            return c;
        }
        /// <summary>
        /// For delegates the return type is stored in basetype; no parameters are collected.
        /// </summary>
        private static CDA DetectDelegate(ParseTreeNode node)
        {
            CDA c = new CDA();
            c.type = "delegate";
            foreach (ParseTreeNode nod in node.ChildNodes)
            {
                if (nod.Term.ToString() == "member_header")
                {
                    if (nod.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        foreach (ParseTreeNode chld in nod.ChildNodes[1].ChildNodes)
                        {
                            c.Modifiers.Add(chld.ChildNodes[0].Token.ValueString);
                        }
                    }

                }
                else if (nod.Term.ToString() == "Identifier")
                {

                    c.name = nod.Token.ValueString;

                }
                else if (nod.Term.ToString() == "type_ref")
                {
                    StringBuilder sb = new StringBuilder();

                    if (nod.ChildNodes.Count > 0)
                    {
                        FetchAndCollectIdentifiers(sb, nod);
                    }
                    c.basetype = sb.ToString();
                }
            }
            return c;
        }
        /// <summary>
        /// Scans only the children of the node's first child, and when several qualified_identifier
        /// nodes appear there the last one wins.
        /// </summary>
        private static string DetectNS(ParseTreeNode node)
        {
            string ns = "";
            if (node.ChildNodes.Count > 0)
            {
                if (node.ChildNodes[0].ChildNodes.Count > 0)
                {

                    foreach (ParseTreeNode nod in node.ChildNodes[0].ChildNodes)
                    {

                        if (nod.Term.ToString() == "qualified_identifier")
                        {
                            StringBuilder sb = new StringBuilder();

                            if (node.ChildNodes.Count > 0)
                            {
                                FetchAndCollectIdentifiers(sb, nod);
                            }
                            ns = sb.ToString();
                        }


                    }
                }

            }

            return ns;
        }
        /// <summary>
        /// It stops at each member declaration and hands it to the matching Detect helper; any
        /// other node, including a nested class, is searched through, so members are collected at
        /// any depth.
        /// </summary>
        private static void FetchSubNode(ParseTreeNode node, ref CDA cla)
        {
            if (node.Term.ToString() == "field_declaration")
            {
                cla.Fields.Add(DetectField(node));

            }
            else if (node.Term.ToString() == "event_declaration")
            {
                cla.Events.Add(DetectEvent(node));
            }
            else if (node.Term.ToString() == "method_declaration")
            {
                cla.Methods.Add(DetectMethod(node));
            }
            else if (node.Term.ToString() == "property_declaration")
            {
                cla.Properties.Add(DetectProperty(node));
            }
            else
            {
                foreach (ParseTreeNode nod in node.ChildNodes)
                {

                    FetchSubNode(nod, ref cla);

                }
            }

        }
        /// <summary>
        /// Type-level pass: matching declarations are not searched below, so a class nested inside
        /// another is not added to Classes on its own.
        /// </summary>
        private static void FetchNode(ParseTreeNode node, ref DecodeReport rep)
        {
            if (node.Term.ToString() == "using_directives")
            {
                // Assignment replaces the list, so if the tree held several using-directives
                // nodes, only the last one visited would remain.
                rep.Includes = DetectInclude(node);

            }
            else if (node.Term.ToString() == "interface_declaration")
            {
                rep.Interfaces.Add(DetectInterface(node));
            }
            else if (node.Term.ToString() == "class_declaration")
            {
                rep.Classes.Add(DetectClass(node));
            }
            else if (node.Term.ToString() == "delegate_declaration")
            {
                rep.Delegates.Add(DetectDelegate(node));
            }
            else
            {
                foreach (ParseTreeNode nod in node.ChildNodes)
                {

                    FetchNode(nod, ref rep);

                }
            }

        }
        /// <summary>
        /// Separate pass run after FetchNode; it descends until it meets a namespace node, and if
        /// several are found the last visited sets NameSpace.
        /// </summary>
        private static void FetchNodeForNS(ParseTreeNode node, ref DecodeReport rep)
        {
            if (node.Term.ToString() == "namespace_declarations_opt")
            {
                rep.NameSpace = DetectNS(node);
            }

            else
            {
                foreach (ParseTreeNode nod in node.ChildNodes)
                {

                    FetchNodeForNS(nod, ref rep);

                }
            }

        }

        #endregion
        #region Pub
        /// <summary>
        /// Any exception from AssemblyIntellisenseData.Load is swallowed and reported as a null
        /// result.
        /// </summary>
        public static AssemblyIntellisenseData DecodeAssembly(string file)
        {

            try
            {
                return AssemblyIntellisenseData.Load(file);
            }
            catch { }
            return null;

        }
        /// <summary>
        /// Each call appends again, so calling it twice leaves duplicate entries; Contains lookups
        /// still behave the same.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                NT.Add("sub");
                NT.Add("integer");
                NT.Add("shortint");
                NT.Add("longint");
                NT.Add("object");
                NT.Add("uinteger");
                NT.Add("ulongint");
                NT.Add("ushortint");
                NT.Add("byte");
                NT.Add("sbyte");
                NT.Add("string");
                NT.Add("char");
            }
            catch { }
        }
        /// <summary>
        /// The report is returned in all cases. Ready becomes true only when the parse succeeds and
        /// both passes finish; after an exception thrown midway, the report keeps whatever was
        /// added before the failure and Ready stays false.
        /// </summary>
        public static DecodeReport DecodeSourceFile(string file)
        {
            DecodeReport c = new DecodeReport(file);
            try
            {
                // The whole file is read into memory and parsed at once; a read error also lands
                // in the catch below.
                ParseTree l = ALParser.ALParser.ParseTree(File.ReadAllText(file));
                if (l.Status == ParseTreeStatus.Parsed)
                {

                    FetchNode(l.Root, ref c);
                    FetchNodeForNS(l.Root, ref c);
                    c.Ready = true;
                }
            }
            catch
            {

            }


            return c;
        }
        #endregion
        #region Utils
        /// <summary>
        /// Returns true when some double quote lies before pos and a later one lies after it.
        /// Tracing x="ab" with pos 3: hit starts at the quote at 2; the next quote, at 5, is beyond
        /// pos, so 2 &lt; 3 and 5 &gt; 3 give true. Quotes are not counted in pairs, and escaped
        /// quotes are treated like any other quote.
        /// </summary>
        public static bool IsInString(string line, int pos)
        {
            bool res = false;
            int hit = 0;
            int quote = line.IndexOf('"');

            if (quote != -1)
            {
                hit = quote;
            }
            while (quote != -1 && res == false)
            {
                // hit moves forward to each quote found before pos, so it ends on the last quote
                // that precedes the position.
                if (hit != quote && quote < pos)
                {
                    hit = -1;
                }
                if (hit == -1)
                {
                    hit = quote;
                }
                res = hit < pos && quote > pos;

                quote = line.IndexOf('"', quote + 1);
            }

            return res;
        }
        /// <summary>
        /// The loop never advances l, so it keeps deleting the first character while that character
        /// is neither punctuation nor a letter or digit. This strips leading spaces and tabs, and
        /// also symbols such as '+' that .NET does not class as punctuation.
        /// </summary>
        public static bool IsInclude(string line)
        {
            int l = 0;

            if (line.Length > 0)
            {
                while (l < line.Length && (char.IsPunctuation(line[l]) == false && char.IsLetterOrDigit(line[l]) == false))
                {
                    line = line.Remove(l, 1);
                }
                // True only for a line that starts with "include " after the trim and has no
                // double or single quote, so "  include foo" matches but a line with a quoted path
                // does not.
                return line.IndexOf("include ") == 0 && !line.Contains("\"") && !line.Contains("'");
            }
            return false;
        }
        /// <summary>
        /// Uses the same leading trim as IsInclude. "class " may appear anywhere, but interface,
        /// struct and enum need a space before them, so a trimmed line that starts with "interface"
        /// only matches when something such as a modifier precedes it.
        /// </summary>
        public static bool IsInTypeDeclaration(string line)
        {
            int l = 0;

            if (line.Length > 0)
            {
                while (l < line.Length && (char.IsPunctuation(line[l]) == false && char.IsLetterOrDigit(line[l]) == false))
                {
                    line = line.Remove(l, 1);
                }
                if (line.Contains("class ") || line.Contains(" interface ") || line.Contains(" struct ") || line.Contains(" enum "))
                {
                    return !line.Contains("\"") && !line.Contains("'");
                }

                return false;
            }
            return false;
        }
        /// <summary>
        /// Looks back from the character before pos, skips whitespace and returns true when the
        /// first other character is '='. For "x = " with pos 4, index 3 is a space and index 2 is
        /// '=', giving true. Index 0 is never examined, and pos must not exceed the line length.
        /// </summary>
        public static bool IsInAssignement(string line, int pos)
        {
            if (pos > 2)
            {
                int l = pos - 1;

                while (l > 0)
                {

                    if (char.IsWhiteSpace(line[l]) == false)
                    {
                        if (line[l] == '=')
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    l--;
                }

                return false;
            }
            return false;
        }
        /// <summary>
        /// Like IsInAssignement, but the '=' found must be preceded by '+' or '-'. For "a += " with
        /// pos 5, index 3 is '=' and index 2 is '+', giving true. The loop stops at l &gt; 1, so
        /// the read of l - 1 stays in range.
        /// </summary>
        public static bool IsInAttach(string line, int pos)
        {

            if (pos > 3)
            {
                int l = pos - 1;

                while (l > 1)
                {

                    if (char.IsWhiteSpace(line[l]) == false)
                    {
                        if (line[l] == '=')
                        {
                            if (line[l - 1] == '-'|| line[l - 1] == '+')
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    l--;
                }

                return false;
            }
            return false;
        }
        /// <summary>
        /// Skips back over letters and digits from pos - 1; the first other character decides, and
        /// only '.' gives true. For "obj.na" with pos 6, the scan passes 'a' and 'n' and stops on
        /// '.', so the result is true; a space there gives false.
        /// </summary>
        public static bool IsInAutoComplete(string line, int pos)
        {
            if (pos > 2)
            {
                int l = pos - 1;

                while (l > 0)
                {

                    if (char.IsLetterOrDigit(line[l]) == false)
                    {
                        return line[l] == '.';
                    }
                    l--;
                }

                return false;
            }
            return false;
        }
        /// <summary>
        /// The character at pos itself is included, and the word is built right to left. For "x =
        /// foo.bar" with pos 10, the unlimited scan also takes punctuation and returns "foo.bar",
        /// while the limited one stops at the dot and returns "bar". '=' is not punctuation in
        /// .NET, so it also ends the unlimited scan. pos must be a valid index; a negative pos
        /// gives "".
        /// </summary>
        public static string GetWordBeforePosition(string line, int pos, bool limited)
        {
            string rest = "";
            if (pos >= 0)
            {
                int n = pos;
                if (limited == false)
                {
                    while (n >= 0 && (char.IsLetterOrDigit(line[n]) || char.IsPunctuation(line[n])))
                    {
                        rest = rest.Insert(0, line[n] + "");
                        n--;
                    }
                }
                else
                {
                    while (n >= 0 && (char.IsLetterOrDigit(line[n]) == true))
                    {
                        rest = rest.Insert(0, line[n] + "");
                        n--;
                    }
                }

            }
            return rest;
        }
        /// <summary>
        /// Returns the text before the first space after cleanup, so "  Click += OnClick;" yields
        /// "Click". Only leading spaces are removed, not tabs.
        /// </summary>
        public static string GetEventHandler(string line)
        {
            string lin = line;

            while (lin.IndexOf(' ') == 0)
            {
                lin = lin.Remove(0, 1);
            }
            int l = 0;
            while (l < lin.Length)
            {
                // Deletes characters that are neither punctuation, whitespace, letters nor digits,
                // such as '+' or '='. After a deletion l still advances, so the character that
                // moved into position l is not checked.
                if (char.IsPunctuation(lin[l]) == false && char.IsWhiteSpace(lin[l]) == false && char.IsLetterOrDigit(lin[l]) == false)
                {
                    lin = lin.Remove(l, 1);
                }
                else if (l > 0 && char.IsWhiteSpace(lin[l]) == true && char.IsWhiteSpace(lin[l - 1]) == true)
                {
                    // Drops one space of each adjacent pair; because of the same skip, a run of
                    // three spaces shrinks to two rather than one.
                    lin = lin.Remove(l, 1);
                }
                l++;

            }

            string[] rr = lin.Split(' ');

            return rr[0];
        }
        #endregion

    }

}
