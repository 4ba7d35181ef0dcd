using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using devstd;
using devstdlib.Gui.CompletionWindow;
using Xunit;

public class StartTests
{
    [Fact]
    public void TypingSelfDotInAMethodListsTheClassAndEnterInserts()
    {
        frmMain form = new frmMain(new[] { DecodeTests.Sample, typeof(Form).Assembly.Location });
        form.Show();
        var text = form.textArea;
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
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(text, new object[] { new KeyEventArgs(Keys.Enter) });
        Assert.Contains("\n            self.okButton\n", text.Text);
        form.Close();
    }
}
