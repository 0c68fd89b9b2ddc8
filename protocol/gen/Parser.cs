/*
 * Turns a Thrift-style IDL file into a Document: the constructor splits the whole file into a
 * token list, then a recursive-descent reader walks that list with a single forward-only cursor,
 * pos. Parse is the entry point. It caches documents by full path in the caller's loaded
 * dictionary, and an include parses the named file through the same call and stores the result
 * under its file-name prefix. Every problem throws a GenException carrying the file and the line
 * of the current token, so the run stops at the first error in a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ThriftGen
{
    public class GenException : Exception
    {
        /// <summary>
        /// The message reads like "a.thrift(12): error TG0001: expected '}' but found 'x'", with
        /// the file, the line in brackets, a fixed code and then the text.
        /// </summary>
        public GenException(string file, int line, string message) : base(file + "(" + line + "): error TG0001: " + message) { }
    }

    // Reads the IDL subset: include, namespace, enum, struct, exception, service.
    public class Parser
    {
        /// <summary>
        /// IsString marks a quoted literal; Peek hides such tokens, so a keyword or name can never
        /// match the contents of a string.
        /// </summary>
        struct Token
        {
            public string Text;
            public bool IsString;
            public int Line;
        }

        readonly string path;
        readonly List<Token> tokens = new List<Token>();
        /// <summary>
        /// Index of the next unread token; it only moves forward, through Accept, Identifier,
        /// Integer or the include branch.
        /// </summary>
        int pos;

        /// <summary>
        /// The whole file is tokenized up front, so parsing works only on the token list and never
        /// on raw text.
        /// </summary>
        Parser(string path)
        {
            this.path = path;
            Tokenize(File.ReadAllText(path));
        }

        public static Document Parse(string path, Dictionary<string, Document> loaded)
        {
            // The full path makes the same file reached through different relative paths one cache
            // entry.
            path = Path.GetFullPath(path);
            Document doc;
            if (loaded.TryGetValue(path, out doc))
                return doc;
            if (!File.Exists(path))
                throw new GenException(path, 1, "file not found");
            doc = new Document { Path = path, Prefix = Path.GetFileNameWithoutExtension(path) };
            // The document is registered before it is parsed, so an include cycle gets this
            // half-filled document back instead of recursing without end.
            loaded[path] = doc;
            new Parser(path).ParseDocument(doc, loaded);
            // Checked only after the whole file is read, so the namespace line may come anywhere
            // in the file.
            if (doc.Namespace == null)
                throw new GenException(path, 1, "no 'namespace csharp' line");
            return doc;
        }

        /// <summary>
        /// Single pass: line counts newlines, and each token records the line it starts on. '#' and
        /// '//' comments stop before the newline, so the next step still counts it.
        /// </summary>
        void Tokenize(string s)
        {
            int line = 1;
            for (int i = 0; i < s.Length; )
            {
                char c = s[i];
                if (c == '\n') { line++; i++; }
                else if (char.IsWhiteSpace(c)) i++;
                else if (c == '#' || (c == '/' && i + 1 < s.Length && s[i + 1] == '/'))
                {
                    while (i < s.Length && s[i] != '\n') i++;
                }
                else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0) throw new GenException(path, line, "unterminated comment");
                    // Newlines inside a block comment are counted so that later tokens keep their
                    // true line numbers.
                    for (int k = i; k < end; k++) if (s[k] == '\n') line++;
                    i = end + 2;
                }
                else if (c == '"' || c == '\'')
                {
                    // A string runs to the next matching quote character, either ' or ", and a
                    // backslash does not escape it.
                    int end = s.IndexOf(c, i + 1);
                    if (end < 0) throw new GenException(path, line, "unterminated string");
                    tokens.Add(new Token { Text = s.Substring(i + 1, end - i - 1), IsString = true, Line = line });
                    i = end + 1;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '+')
                {
                    // A word starts with a letter, digit, '_', '-' or '+' and goes on with
                    // letters, digits, '_' or '.'. So "-5" is one token that int.TryParse reads,
                    // and "shared.Point" is one token that ParseType splits later.
                    int start = i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.')) i++;
                    tokens.Add(new Token { Text = s.Substring(start, i - start), Line = line });
                }
                else
                {
                    // Any other character is a one-character token, so "list<map<i32,i32>>" yields
                    // two separate '>' tokens.
                    tokens.Add(new Token { Text = c.ToString(), Line = line });
                    i++;
                }
            }
        }

        /// <summary>
        /// Line of the current token. At end of input it falls back to the last token's line, or to
        /// 1 for an empty file.
        /// </summary>
        int Line { get { return pos < tokens.Count ? tokens[pos].Line : (tokens.Count > 0 ? tokens[tokens.Count - 1].Line : 1); } }

        GenException Error(string message)
        {
            return new GenException(path, Line, message);
        }

        string Peek()
        {
            // Null at end of input and for string tokens, so neither Accept nor Identifier can
            // consume them.
            return pos < tokens.Count && !tokens[pos].IsString ? tokens[pos].Text : null;
        }

        bool Accept(string text)
        {
            if (Peek() != text) return false;
            pos++;
            return true;
        }

        void Expect(string text)
        {
            if (!Accept(text)) throw Error("expected '" + text + "'" + Found());
        }

        string Found()
        {
            return pos < tokens.Count ? " but found '" + tokens[pos].Text + "'" : " but found end of file";
        }

        string Identifier()
        {
            string t = Peek();
            // Any non-string token that starts with a letter or '_' qualifies, including keywords
            // and dotted names.
            if (t == null || !(char.IsLetter(t[0]) || t[0] == '_')) throw Error("expected a name" + Found());
            pos++;
            return t;
        }

        int Integer()
        {
            string t = Peek();
            int v;
            // int.TryParse allows a leading sign, so "-3" and "+3" pass, while "3.5" and names
            // fail.
            if (t == null || !int.TryParse(t, out v)) throw Error("expected an integer" + Found());
            pos++;
            return v;
        }

        void Separator()
        {
            // Optional separator: at most one ',' or ';', or nothing at all.
            if (!Accept(",")) Accept(";");
        }

        void ParseDocument(Document doc, Dictionary<string, Document> loaded)
        {
            // Each top-level item starts with a keyword; reading stops only when the tokens run
            // out.
            while (pos < tokens.Count)
            {
                string word = Identifier();
                switch (word)
                {
                    case "include":
                        if (pos >= tokens.Count || !tokens[pos].IsString) throw Error("expected a file name after include");
                        // The include path is taken relative to the directory of the including
                        // file.
                        string file = Path.Combine(Path.GetDirectoryName(path), tokens[pos++].Text);
                        Document inc = Parse(file, loaded);
                        // Keyed by file name without extension. A later include with the same name
                        // replaces the earlier one.
                        doc.Includes[inc.Prefix] = inc;
                        break;
                    case "namespace":
                        string scope = Identifier();
                        string name = Identifier();
                        // Namespaces for other scopes are read and dropped. When several
                        // csharp/netstd lines appear, the last one wins.
                        if (scope == "csharp" || scope == "netstd") doc.Namespace = name;
                        break;
                    case "enum":
                        doc.Enums.Add(ParseEnum());
                        break;
                    case "struct":
                    case "exception":
                        // Exceptions are parsed exactly like structs and differ only by the flag.
                        StructDef s = new StructDef { Name = Identifier(), IsException = word == "exception" };
                        Expect("{");
                        s.Fields = ParseFields("}");
                        doc.Structs.Add(s);
                        break;
                    case "service":
                        doc.Services.Add(ParseService());
                        break;
                    default:
                        throw Error("'" + word + "' is not in the IDL subset this generator reads");
                }
                Separator();
            }
        }

        EnumDef ParseEnum()
        {
            EnumDef e = new EnumDef { Name = Identifier() };
            Expect("{");
            // Values continue from the last explicit one: "A, B = 5, C" gives A=0, B=5, C=6.
            // Repeated values are not checked.
            int next = 0;
            while (!Accept("}"))
            {
                string member = Identifier();
                if (Accept("=")) next = Integer();
                e.Members.Add(new KeyValuePair<string, int>(member, next++));
                Separator();
            }
            return e;
        }

        /// <summary>
        /// Reads a struct body, closed by "}", and method argument and throws lists, closed by ")".
        /// Each entry must read "id: [required|optional] type name".
        /// </summary>
        List<Field> ParseFields(string close)
        {
            List<Field> fields = new List<Field>();
            while (!Accept(close))
            {
                Field f = new Field();
                f.Id = Integer();
                Expect(":");
                if (Accept("required")) f.Required = true;
                else Accept("optional");
                f.Type = ParseType();
                f.Name = Identifier();
                if (Peek() == "=") throw Error("default values are not supported");
                // Ids and names are compared only within this one list.
                foreach (Field other in fields)
                {
                    if (other.Id == f.Id) throw Error("field id " + f.Id + " used twice");
                    if (other.Name == f.Name) throw Error("field name '" + f.Name + "' used twice");
                }
                fields.Add(f);
                Separator();
            }
            return fields;
        }

        TypeRef ParseType()
        {
            // File and line are kept on every type reference so that later stages can report
            // errors at its place.
            TypeRef t = new TypeRef { File = path, Line = Line };
            t.Name = Identifier();
            // Container types nest by recursion: "map<string,list<i32>>" gives Key string and Val
            // list with Elem i32.
            if (t.Name == "list" || t.Name == "set")
            {
                Expect("<");
                t.Elem = ParseType();
                Expect(">");
            }
            else if (t.Name == "map")
            {
                Expect("<");
                t.Key = ParseType();
                Expect(",");
                t.Val = ParseType();
                Expect(">");
            }
            else
            {
                // "shared.Point" becomes Prefix "shared" and Name "Point"; only the first dot
                // splits the name.
                int dot = t.Name.IndexOf('.');
                if (dot >= 0)
                {
                    t.Prefix = t.Name.Substring(0, dot);
                    t.Name = t.Name.Substring(dot + 1);
                }
            }
            return t;
        }

        ServiceDef ParseService()
        {
            ServiceDef s = new ServiceDef { Name = Identifier() };
            if (Peek() == "extends") throw Error("'extends' is not supported");
            Expect("{");
            while (!Accept("}"))
            {
                Method m = new Method();
                m.Oneway = Accept("oneway");
                // A void method leaves Returns null.
                if (!Accept("void")) m.Returns = ParseType();
                m.Name = Identifier();
                Expect("(");
                m.Args = ParseFields(")");
                if (Accept("throws"))
                {
                    Expect("(");
                    m.Throws = ParseFields(")");
                }
                // Checked after the throws list is read, so a oneway method with a return type or
                // a throws clause fails here.
                if (m.Oneway && (m.Returns != null || m.Throws.Count > 0)) throw Error("a oneway method returns void and throws nothing");
                s.Methods.Add(m);
                Separator();
            }
            return s;
        }
    }
}
