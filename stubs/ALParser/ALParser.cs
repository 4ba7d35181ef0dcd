// Stand-in for the Evsavel parser ALParser (not available): an Irony grammar of Evsavel that gives
// the parse tree that devstd's IntellisenseManager reads (the term names and shape it walks).
using Irony.Parsing;

namespace ALParser
{
    public class ALParser
    {
        static readonly LanguageData language = new LanguageData(new EvsavelGrammar());

        public static ParseTree ParseTree(string source)
        {
            return new Parser(language).Parse(source);
        }
    }

    public class EvsavelGrammar : Grammar
    {
        public EvsavelGrammar() : base(true)
        {
            var Identifier = new IdentifierTerminal("Identifier");
            var dot = ToTerm(".", "dot");
            var comma = ToTerm(",");
            var StringLiteral = new StringLiteral("StringLiteral", "\"", StringOptions.AllowsAllEscapes);
            var CharLiteral = new StringLiteral("CharLiteral", "'", StringOptions.IsChar | StringOptions.AllowsAllEscapes);
            var Number = new NumberLiteral("Number");
            NonGrammarTerminals.Add(new CommentTerminal("line_comment", "//", "\n", "\r\n"));
            NonGrammarTerminals.Add(new CommentTerminal("block_comment", "/*", "*/"));

            var compilation_unit = new NonTerminal("compilation_unit");
            var using_directives = new NonTerminal("using_directives");
            var using_directive = new NonTerminal("using_directive");
            var qualified_identifier = new NonTerminal("qualified_identifier");
            var namespace_declarations_opt = new NonTerminal("namespace_declarations_opt");
            var namespace_declaration = new NonTerminal("namespace_declaration");
            var namespace_member = new NonTerminal("namespace_member");
            var type_declarations_opt = new NonTerminal("type_declarations_opt");
            var class_declaration = new NonTerminal("class_declaration");
            var interface_declaration = new NonTerminal("interface_declaration");
            var delegate_declaration = new NonTerminal("delegate_declaration");
            var member_header = new NonTerminal("member_header");
            var attributes_opt = new NonTerminal("attributes_opt");
            var attribute_section = new NonTerminal("attribute_section");
            var modifiers_opt = new NonTerminal("modifiers_opt");
            var modifier = new NonTerminal("modifier");
            var bases_opt = new NonTerminal("bases_opt");
            var class_body = new NonTerminal("class_body");
            var member_declarations_opt = new NonTerminal("member_declarations_opt");
            var member_declaration = new NonTerminal("member_declaration");
            var builtin_type = new NonTerminal("builtin_type");
            var type_ref = new NonTerminal("type_ref");
            var field_declaration = new NonTerminal("field_declaration");
            var variable_declarators = new NonTerminal("variable_declarators");
            var variable_declarator = new NonTerminal("variable_declarator");
            var initializer_opt = new NonTerminal("initializer_opt");
            var property_declaration = new NonTerminal("property_declaration");
            var qual_name_with_targs = new NonTerminal("qual_name_with_targs");
            var accessors = new NonTerminal("accessors");
            var accessor = new NonTerminal("accessor");
            var event_declaration = new NonTerminal("event_declaration");
            var event_body = new NonTerminal("event_body");
            var method_declaration = new NonTerminal("method_declaration");
            var constructor_declaration = new NonTerminal("constructor_declaration");
            var formal_parameter_list_par = new NonTerminal("formal_parameter_list_par");
            var formal_parameter_list_opt = new NonTerminal("formal_parameter_list_opt");
            var formal_parameter_list = new NonTerminal("formal_parameter_list");
            var formal_parameter = new NonTerminal("formal_parameter");
            var method_body = new NonTerminal("method_body");
            var block = new NonTerminal("block");
            var statements_opt = new NonTerminal("statements_opt");
            var statement = new NonTerminal("statement");
            var declaration_statement = new NonTerminal("declaration_statement");
            var local_variable_declaration = new NonTerminal("local_variable_declaration");
            var local_variable_type = new NonTerminal("local_variable_type");
            var local_variable_declarators = new NonTerminal("local_variable_declarators");
            var expression_statement = new NonTerminal("expression_statement");
            var if_statement = new NonTerminal("if_statement");
            var while_statement = new NonTerminal("while_statement");
            var return_statement = new NonTerminal("return_statement");
            var expression = new NonTerminal("expression");
            var assignment = new NonTerminal("assignment");
            var assign_op = new NonTerminal("assign_op");
            var bin_expr = new NonTerminal("bin_expr");
            var bin_op = new NonTerminal("bin_op");
            var unary_expr = new NonTerminal("unary_expr");
            var primary = new NonTerminal("primary");
            var non_name_primary = new NonTerminal("non_name_primary");
            var member_access = new NonTerminal("member_access");
            var invocation = new NonTerminal("invocation");
            var arguments_opt = new NonTerminal("arguments_opt");
            var object_creation = new NonTerminal("object_creation");
            var literal = new NonTerminal("literal");

            compilation_unit.Rule = using_directives + namespace_declarations_opt;
            MakeStarRule(using_directives, using_directive);
            using_directive.Rule = "include" + qualified_identifier + ";";
            qualified_identifier.Rule = Identifier | qualified_identifier + dot + Identifier;
            MakeStarRule(namespace_declarations_opt, namespace_member);
            namespace_member.Rule = namespace_declaration | class_declaration | interface_declaration | delegate_declaration;
            namespace_declaration.Rule = "namespace" + qualified_identifier + "{" + type_declarations_opt + "}";
            MakeStarRule(type_declarations_opt, namespace_member);

            member_header.Rule = attributes_opt + modifiers_opt;
            MakeStarRule(attributes_opt, attribute_section);
            attribute_section.Rule = "[" + qualified_identifier + "]";
            MakeStarRule(modifiers_opt, modifier);
            modifier.Rule = ToTerm("public") | "private" | "protected" | "internal" | "static" | "virtual" | "override" | "abstract";

            class_declaration.Rule = member_header + "class" + Identifier + bases_opt + class_body;
            interface_declaration.Rule = member_header + "interface" + Identifier + bases_opt + class_body;
            delegate_declaration.Rule = member_header + "delegate" + type_ref + Identifier + formal_parameter_list_par + ";";
            bases_opt.Rule = Empty | ":" + qualified_identifier;
            class_body.Rule = "{" + member_declarations_opt + "}";
            MakeStarRule(member_declarations_opt, member_declaration);
            member_declaration.Rule = field_declaration | property_declaration | event_declaration | method_declaration | constructor_declaration;

            builtin_type.Rule = ToTerm("sub") | "integer" | "shortint" | "longint" | "uinteger" | "ulongint" | "ushortint" | "object" | "string"
                | "char" | "byte" | "sbyte" | "boolean" | "real" | "decimal" | "float";
            type_ref.Rule = qualified_identifier | builtin_type;
            field_declaration.Rule = member_header + type_ref + variable_declarators + ";";
            MakePlusRule(variable_declarators, comma, variable_declarator);
            variable_declarator.Rule = Identifier + initializer_opt;
            initializer_opt.Rule = Empty | "=" + expression;
            property_declaration.Rule = member_header + type_ref + qual_name_with_targs + "{" + accessors + "}";
            qual_name_with_targs.Rule = Identifier;
            MakePlusRule(accessors, accessor);
            accessor.Rule = ToTerm("get") + method_body | ToTerm("set") + method_body;
            event_declaration.Rule = member_header + "event" + type_ref + event_body + ";";
            event_body.Rule = Identifier;
            method_declaration.Rule = member_header + type_ref + qual_name_with_targs + formal_parameter_list_par + method_body;
            constructor_declaration.Rule = member_header + Identifier + formal_parameter_list_par + method_body;
            formal_parameter_list_par.Rule = "(" + formal_parameter_list_opt + ")";
            formal_parameter_list_opt.Rule = Empty | formal_parameter_list;
            MakePlusRule(formal_parameter_list, comma, formal_parameter);
            formal_parameter.Rule = type_ref + Identifier;
            method_body.Rule = block | ";";

            block.Rule = "{" + statements_opt + "}";
            MakeStarRule(statements_opt, statement);
            statement.Rule = block | declaration_statement | expression_statement | if_statement | while_statement | return_statement;
            declaration_statement.Rule = local_variable_declaration + ";";
            local_variable_declaration.Rule = local_variable_type + local_variable_declarators;
            local_variable_type.Rule = qualified_identifier | builtin_type;
            MakePlusRule(local_variable_declarators, comma, variable_declarator);
            expression_statement.Rule = expression + ";";
            if_statement.Rule = "if" + ToTerm("(") + expression + ")" + statement
                | "if" + ToTerm("(") + expression + ")" + statement + PreferShiftHere() + "else" + statement;
            while_statement.Rule = "while" + ToTerm("(") + expression + ")" + statement;
            return_statement.Rule = "return" + ";" | "return" + expression + ";";

            expression.Rule = assignment | bin_expr | unary_expr | primary;
            assignment.Rule = primary + assign_op + expression;
            assign_op.Rule = ToTerm("=") | "+=" | "-=";
            bin_expr.Rule = expression + bin_op + expression;
            bin_op.Rule = ToTerm("+") | "-" | "*" | "/" | "%" | "==" | "!=" | "<" | ">" | "<=" | ">=" | "&&" | "||";
            unary_expr.Rule = ToTerm("!") + primary | ToTerm("-") + primary;
            primary.Rule = qualified_identifier | non_name_primary;
            non_name_primary.Rule = literal | "self" | "mybase" | member_access | invocation | object_creation | "(" + expression + ")";
            member_access.Rule = non_name_primary + dot + Identifier;
            invocation.Rule = primary + "(" + arguments_opt + ")";
            MakeStarRule(arguments_opt, comma, expression);
            object_creation.Rule = "new" + qualified_identifier + "(" + arguments_opt + ")";
            literal.Rule = StringLiteral | CharLiteral | Number | "true" | "false" | "null";

            RegisterOperators(1, "||");
            RegisterOperators(2, "&&");
            RegisterOperators(3, "==", "!=");
            RegisterOperators(4, "<", ">", "<=", ">=");
            RegisterOperators(5, "+", "-");
            RegisterOperators(6, "*", "/", "%");
            MarkPunctuation(";", ",", "(", ")", "{", "}", "[", "]", ":");
            MarkTransient(namespace_member, member_declaration, statement, bin_op, expression);
            Root = compilation_unit;
        }
    }
}
