/*
 * Parses every input file and its includes into one shared cache, then emits one C# file per
 * declared type into an in-memory map keyed by "namespace/Name.cs". Types that a hand-written .cs
 * file under the -skip folder already declares are left out. Per-type errors are counted rather
 * than thrown, so one run reports all of them, and the output folder is not touched when any error
 * occurred. Otherwise the folder is synced to the map. Exit codes are 2 for usage, 1 for errors
 * and 0 for success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ThriftGen
{
    // ThriftGen -out DIR [-skip DIR] FILE.thrift...
    // Writes one .cs per enum, struct, exception and service into DIR/<namespace>/, leaving out the
    // types that a non-partial declaration in a .cs file under the -skip folder already holds.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string outDir = null, skipDir = null;
            List<string> inputs = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                // A flag takes the next argument as its value; "-out" given as the last argument
                // is treated as an input file.
                if (args[i] == "-out" && i + 1 < args.Length) outDir = args[++i];
                else if (args[i] == "-skip" && i + 1 < args.Length) skipDir = args[++i];
                else inputs.Add(args[i]);
            }
            if (outDir == null || inputs.Count == 0)
            {
                Console.Error.WriteLine("usage: ThriftGen -out DIR [-skip DIR] FILE.thrift...");
                return 2;
            }
            try
            {
                Dictionary<string, Document> loaded = new Dictionary<string, Document>();
                foreach (string input in inputs)
                    Parser.Parse(input, loaded);
                HashSet<string> existing = skipDir != null ? ExistingTypes(skipDir) : new HashSet<string>();
                Dictionary<string, string> files = new Dictionary<string, string>();
                int errors = 0;
                // Iterating the cache also emits the types of included files, not only those named
                // on the command line.
                foreach (Document doc in loaded.Values)
                {
                    Emitter em = new Emitter(doc);
                    foreach (EnumDef e in doc.Enums)
                        errors += Add(files, existing, doc, e.Name, () => em.EmitEnum(e));
                    foreach (StructDef s in doc.Structs)
                        errors += Add(files, existing, doc, s.Name, () => em.EmitStruct(s));
                    foreach (ServiceDef s in doc.Services)
                        errors += Add(files, existing, doc, s.Name, () => em.EmitService(s));
                }
                if (errors > 0)
                    return 1;
                // Stale files go; unchanged files keep their time stamp so the compiler can skip them.
                HashSet<string> wanted = new HashSet<string>(files.Keys.Select(k => Path.GetFullPath(Path.Combine(outDir, k))));
                // Every .cs file anywhere under outDir that this run did not produce is deleted,
                // including files placed there by hand.
                if (Directory.Exists(outDir))
                    foreach (string old in Directory.GetFiles(outDir, "*.cs", SearchOption.AllDirectories))
                        if (!wanted.Contains(Path.GetFullPath(old)))
                            File.Delete(old);
                int changed = 0;
                foreach (KeyValuePair<string, string> f in files)
                {
                    string path = Path.Combine(outDir, f.Key);
                    if (File.Exists(path) && File.ReadAllText(path) == f.Value)
                        continue;
                    changed++;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Written as UTF-8 without a byte-order mark.
                    File.WriteAllText(path, f.Value, new UTF8Encoding(false));
                }
                Console.WriteLine("ThriftGen: " + files.Count + " files in " + outDir + ", " + changed + " written");
                return 0;
            }
            catch (GenException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        // Emits one type; reports its error and goes on, so one run shows every faulty type.
        static int Add(Dictionary<string, string> files, HashSet<string> existing, Document doc, string name, Func<string> emit)
        {
            // Matched against "Namespace.Name" as collected by ExistingTypes.
            if (existing.Contains(doc.Namespace + "." + name))
                return 0;
            try
            {
                string key = Path.Combine(doc.Namespace, name + ".cs");
                // Two documents sharing a namespace and a type name would both map to the same
                // file, so the second one is reported.
                if (files.ContainsKey(key))
                    throw new GenException(doc.Path, 1, "type " + doc.Namespace + "." + name + " is declared twice");
                files[key] = emit();
                return 0;
            }
            catch (GenException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        // Namespace-qualified names of the non-partial classes, structs and enums in the .cs files.
        static HashSet<string> ExistingTypes(string dir)
        {
            HashSet<string> names = new HashSet<string>();
            // Comments are stripped first so that commented-out declarations do not count. String
            // literals are not stripped.
            Regex comments = new Regex(@"//[^\n]*|/\*.*?\*/", RegexOptions.Singleline);
            // A match is either a namespace (group 1) or a class, struct or enum keyword not
            // preceded by "partial" (group 2).
            Regex decl = new Regex(@"\bnamespace\s+([\w.]+)|(?<!\bpartial\s+)\b(?:class|struct|enum)\s+(\w+)");
            foreach (string file in Directory.GetFiles(dir, "*.cs", SearchOption.AllDirectories))
            {
                // Resets for each file. A type before any namespace is recorded as ".Name". From
                // "namespace A.B { partial class X {} class Y {} }" only "A.B.Y" is recorded.
                string ns = "";
                foreach (Match m in decl.Matches(comments.Replace(File.ReadAllText(file), "")))
                {
                    if (m.Groups[1].Success) ns = m.Groups[1].Value;
                    else names.Add(ns + "." + m.Groups[2].Value);
                }
            }
            return names;
        }
    }
}
