/*
 * Checks the two decoders of IntellisenseManager. DecodeSourceFile turns a source file into a
 * DecodeReport of namespace, includes, delegates, interfaces and classes with their members.
 * DecodeAssembly sorts an assembly's types by kind into AssemblyIntellisenseData. The sample path
 * defined here is also loaded by the provider and editor tests, so they share these expectations
 * about its contents.
 */
using System;
using System.IO;
using System.Linq;
using devstd;
using Xunit;

public class DecodeTests
{
    /// <summary>
    /// Resolved next to the test binaries rather than the working directory, so Sample.al has to
    /// sit in the output folder for every class that uses it.
    /// </summary>
    internal static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.al");

    [Fact]
    public void DecodeSourceFile_ReadsTheSample()
    {
        IntellisenseManager.Initialize();
        DecodeReport r = IntellisenseManager.DecodeSourceFile(Sample);

        Assert.True(r.Ready);
        Assert.Equal("Demo.App", r.NameSpace);
        Assert.Equal(new[] { "System", "System.Windows.Forms" }, r.Includes);
        Assert.Equal("Notify", r.Delegates.Single().name);
        Assert.Equal("sub", r.Delegates.Single().basetype);
        Assert.Equal("IShape", r.Interfaces.Single().name);
        CDA c = r.Classes.Single();
        Assert.Equal("MainWindow", c.name);
        Assert.Equal(new[] { "public" }, c.Modifiers);
        Assert.Equal("Form", c.basetype);
        Assert.Equal(new[] { "count:integer", "Title:string", "okButton:Button" }, c.Fields.Select(f => f.name + ":" + f.type));
        Assert.Equal(new[] { "public", "static" }, c.Fields[1].Modifiers);
        Assert.Equal("Caption:string", c.Properties.Select(p => p.name + ":" + p.type).Single());
        Assert.Equal("Changed:EventHandler", c.Events.Select(e => e.name + ":" + e.type).Single());
        Assert.Equal(new[] { "Add", "OnChanged" }, c.Methods.Select(m => m.name));
        MDA add = c.Methods[0];
        Assert.Equal("integer", add.type);
        // Parameter strings keep the space that followed the name, so the expected entries end
        // with a blank.
        Assert.Equal(new[] { "integer first ", "integer second " }, add.Paramerters);
        Assert.Equal("integer", add.LocalVars["total"]);
        Assert.Equal("string", add.LocalVars["label"]);
    }

    [Fact]
    public void DecodeSourceFile_NamesTheFirstDeclaratorOnly()
    {
        IntellisenseManager.Initialize();
        string file = Path.GetTempFileName();
        // Each declaration has two declarators, and only the first is recorded: field a but not d,
        // local x but not y.
        File.WriteAllText(file, "namespace A { class B { integer a = c, d; sub M() { integer x = a + c, y; } } }");
        CDA b = IntellisenseManager.DecodeSourceFile(file).Classes.Single();
        Assert.Equal("a", b.Fields.Single().name);
        Assert.Equal("x", b.Methods.Single().LocalVars.Keys.Single());
    }

    [Fact]
    public void DecodeSourceFile_SyntaxErrorIsNotReady()
    {
        string file = Path.GetTempFileName();
        // The class keyword has no name after it, which yields a report that is not Ready instead
        // of an exception.
        File.WriteAllText(file, "namespace A { public class { } }");
        Assert.False(IntellisenseManager.DecodeSourceFile(file).Ready);
    }

    [Fact]
    public void DecodeAssembly_SortsTheTypesByKind()
    {
        // The core library is used because it holds a class, interface, struct, enum and delegate
        // of known names.
        AssemblyIntellisenseData d = IntellisenseManager.DecodeAssembly(typeof(object).Assembly.Location);

        Assert.Contains(typeof(string), d.Classes.Keys);
        Assert.Contains(typeof(IDisposable), d.Interfaces.Keys);
        Assert.Contains(typeof(int), d.Structs.Keys);
        Assert.Contains(typeof(DayOfWeek), d.Enumerators.Keys);
        Assert.Contains(typeof(EventHandler), d.Delegates.Keys);
        // EventHandler is a class to reflection, yet it must be filed only under Delegates.
        Assert.DoesNotContain(typeof(EventHandler), d.Classes.Keys);
        Assert.Contains("System.IO", d.NameSpaces);
        // Each namespace is listed once, however many types share it.
        Assert.Equal(d.NameSpaces.Distinct().Count(), d.NameSpaces.Count);
        Assert.Contains(d.Classes[typeof(string)].Methods.Keys, m => m.Name == "Trim");
    }

    [Fact]
    public void DecodeAssembly_MissingFileIsNull()
    {
        // A path with no file gives null rather than an exception.
        Assert.Null(IntellisenseManager.DecodeAssembly(Path.Combine(Path.GetTempPath(), "no-such-assembly.dll")));
    }
}
