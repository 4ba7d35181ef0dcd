/*
 * Drives frmMain the way a user would: typing into its text area, opening the completion window
 * and pressing keys. It then checks the inserted text, the saved file and the refreshed provider.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using devstd;
using devstdlib.Gui.CompletionWindow;
using Xunit;

public class StartTests
{
    // A key as the editor receives it: its KeyDown handlers run.
    static void Press(Control control, Keys key)
    {
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
    }

    [Fact]
    public void TypingSelfDotInAMethodListsTheClassAndEnterInserts()
    {
        frmMain form = new frmMain(new[] { DecodeTests.Sample, typeof(Form).Assembly.Location });
        form.Show();
        var text = form.textArea;
        // The caret goes right after the local declaration in Add, so self. is typed inside a
        // method of MainWindow.
        int caret = text.Text.IndexOf("integer total;") + "integer total;".Length;
        text.Select(caret, 0);
        text.SelectedText = "\n            self.";
        form.ShowCompletion('.');

        ListBox list = form.completionWindow.Controls.OfType<ListBox>().Single();
        string[] shown = list.Items.Cast<ICompletionData>().Select(i => i.Text).ToArray();
        Assert.Contains("okButton", shown);
        Assert.Contains("Caption", shown);
        Assert.Contains("Add", shown);

        text.SelectedText = "ok";
        // Enter replaces the typed ok with okButton and keeps the line break that followed the
        // caret.
        Press(text, Keys.Enter);
        Assert.Contains("\n            self.okButton\n", text.Text);
        form.Close();
    }

    [Fact]
    public void CtrlSSavesAndOffersTheNewMembers()
    {
        string file = System.IO.Path.GetTempFileName();
        // Editing a copy keeps the shared Sample.al unchanged for the other tests.
        System.IO.File.Copy(DecodeTests.Sample, file, true);
        frmMain form = new frmMain(new[] { file });
        var text = form.textArea;
        text.Select(text.Text.IndexOf("public Button"), 0);
        text.SelectedText = "public string zeta;\n";
        Press(text, Keys.Control | Keys.S);

        Assert.Contains("public string zeta;", System.IO.File.ReadAllText(file));
        // Ctrl+S writes the file and also refreshes the provider's report, so the new field
        // appears under self.
        Assert.Contains("zeta", form.provider.GetIntellisenseData(4, file, "self", "MainWindow", "Add").Keys);
    }
}
