/*
 * Exercises CodeCompletionProvider as frmMain builds it over the sample and two referenced
 * assemblies, asking GetIntellisenseData for each completion state number and checking the names
 * returned. The form, provider and file are static and shared by every test, and one test adds a
 * temporary file to that provider. The assembly-wide setting that disables test parallelization
 * keeps these tests from running at once. The class also checks keyword data, prefix filtering in
 * GenerateCompletionData and the answers of ProcessKey.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using devstd;
using devstdlib.Gui.CompletionWindow;
using Xunit;

public class ProviderTests
{
    // The provider as frmMain builds it: the sample decoded, mscorlib and System.Windows.Forms referenced.
    static readonly frmMain form = new frmMain(new[] { DecodeTests.Sample, typeof(Form).Assembly.Location });
    static readonly CodeCompletionProvider provider = form.provider;
    static readonly string file = System.IO.Path.GetFullPath(DecodeTests.Sample);

    /// <summary>
    /// The class and method names place the lookup inside MainWindow.Add, which is why its locals
    /// and parameters show up in the general state.
    /// </summary>
    static Dictionary<string, INTELIDATA> Get(int state, string lastword)
    {
        return provider.GetIntellisenseData(state, file, lastword, "MainWindow", "Add");
    }

    [Fact]
    public void KeywordsComeFromKeywordsDat()
    {
        Assert.Equal(5, provider.Intel["while"].index);
        Assert.Equal(0, provider.Intel["integer"].index);
    }

    [Fact]
    public void State0_Namespaces()
    {
        Dictionary<string, INTELIDATA> d = Get(0, "");
        Assert.Contains("System.Windows.Forms", d.Keys);
        Assert.Contains("System.IO", d.Keys);
    }

    [Fact]
    public void State1_TypesByShortNameOnlyWhenIncluded()
    {
        Dictionary<string, INTELIDATA> d = Get(1, "");
        // The sample includes System and System.Windows.Forms, so Form and IDisposable insert
        // short names while StringBuilder, from System.Text, inserts its full name.
        Assert.Equal("Form", d["Form"].target);
        Assert.Equal("System.Text.StringBuilder", d["StringBuilder"].target);
        Assert.Equal("IDisposable", d["IDisposable"].target);
    }

    [Fact]
    public void State2_NewOfTheFieldsType()
    {
        // The target is the text inserted after the assignment, constructing the field's declared
        // type.
        Assert.Equal(" new Button (  );", Get(2, "self.okButton")["Button"].target);
    }

    [Fact]
    public void State3_HandlerOfAnInheritedEvent()
    {
        // Click is not declared in the sample but inherited from Form; the handler name is the
        // event name with On in front.
        Assert.Equal(" new EventHandler ( OnClick );", Get(3, "self.Click")["EventHandler"].target);
    }

    [Fact]
    public void State4_MembersAfterADot()
    {
        Dictionary<string, INTELIDATA> self = Get(4, "self");
        Assert.Contains("okButton", self.Keys);
        Assert.Contains("OnChanged", self.Keys);
        Assert.Contains("Activate", self.Keys);
        // After a dot the last word may be self, a namespace, an enum, a static type, a member
        // chain, a local, a keyword type or a method, and each resolves to its own member list.
        Assert.Contains("Button", Get(4, "System.Windows.Forms").Keys);
        Assert.Contains("Monday", Get(4, "DayOfWeek").Keys);
        Assert.Contains("Show", Get(4, "MessageBox").Keys);
        Assert.Contains("Trim", Get(4, "self.Text").Keys);
        Assert.Contains("Length", Get(4, "label").Keys);
        Assert.Contains("Parse", Get(4, "float").Keys);
        Assert.Contains("GetType", Get(4, "self.Invoke").Keys);
    }

    [Fact]
    public void GeneralState_KeywordsTypesStaticsLocalsAndParameters()
    {
        Dictionary<string, INTELIDATA> d = Get(-1, "");
        Assert.Contains("while", d.Keys);
        Assert.Contains("Form", d.Keys);
        Assert.Contains("System.IO", d.Keys);
        // Title is static and listed, while count is an instance field and is not.
        Assert.Contains("Title", d.Keys);
        Assert.DoesNotContain("count", d.Keys);
        Assert.Contains("total", d.Keys);
        Assert.Contains("first", d.Keys);
    }

    [Fact]
    public void FileWithoutReport_GivesAnEmptyList()
    {
        // A file never passed to the provider yields an empty result in states 3 and 4.
        Assert.Empty(provider.GetIntellisenseData(3, "undecoded.al", "self.Click", "", ""));
        Assert.Empty(provider.GetIntellisenseData(4, "undecoded.al", "self.Text", "", ""));
    }

    [Fact]
    public void SameNameTwice_IsListedOnce()
    {
        string over = System.IO.Path.GetTempFileName();
        // Two overloads of Twice plus a field of that name in another class must still give one
        // key, since results are keyed by name.
        System.IO.File.WriteAllText(over, "namespace A { class B : Form { public static integer Twice(integer a) { return a; } "
            + "public static integer Twice(integer a, integer b) { return b; } } class C { public integer Twice; } }");
        provider.UpdateOrAdd(over);
        Assert.Contains("Twice", provider.GetIntellisenseData(-1, over, "", "B", "").Keys);
        Assert.Contains("Twice", provider.GetIntellisenseData(4, over, "self", "B", "").Keys);
        Assert.Contains("WriteLine", provider.GetIntellisenseData(-1, over, "Console", "B", "").Keys);
        // Console resolves through the referenced assemblies even for a file with no report.
        Assert.Contains("WriteLine", provider.GetIntellisenseData(-1, "undecoded.al", "Console", "", "").Keys);
    }

    [Fact]
    public void GenerateCompletionData_FiltersByThePrefix()
    {
        // Item text is lowered before the prefix test, so ca matches Caption.
        ICompletionData[] items = provider.GenerateCompletionData(file, form.textArea, '.', 4, "ca", "self", "MainWindow", "Add");
        Assert.Contains(items, i => i.Text == "Caption");
        Assert.All(items, i => Assert.StartsWith("ca", i.Text.ToLower()));
    }

    [Fact]
    public void ProcessKey_Answers()
    {
        Assert.Equal(CompletionDataProviderKeyResult.NormalKey, provider.ProcessKey('a'));
        Assert.Equal(CompletionDataProviderKeyResult.InsertionKey, provider.ProcessKey('¾'));
        Assert.Equal(CompletionDataProviderKeyResult.InsertionKey, provider.ProcessKey('\r'));
        // Character 27 is Escape.
        Assert.Equal(CompletionDataProviderKeyResult.Bgeneral, provider.ProcessKey((char)27));
    }
}
