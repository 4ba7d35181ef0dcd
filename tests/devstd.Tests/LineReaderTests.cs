/*
 * Checks the single-line tests IntellisenseManager uses to decide which completion fits at the
 * caret. They cover being inside a string, after include, in a type declaration, after an
 * assignment or an event attach, and after a dot, plus how the word before the caret and an event
 * name are picked out.
 */
using devstd;
using Xunit;

public class LineReaderTests
{
    [Fact]
    public void IsInString()
    {
        // In s = "hello"; the quotes sit at 4 and 10, so 7 and 9 fall inside while 11, the
        // semicolon, does not.
        Assert.True(IntellisenseManager.IsInString("s = \"hello\";", 7));
        Assert.True(IntellisenseManager.IsInString("s = \"hello\";", 9));
        Assert.False(IntellisenseManager.IsInString("s = \"hello\";", 11));
        Assert.False(IntellisenseManager.IsInString("s = t;", 4));
    }

    [Fact]
    public void IsInclude()
    {
        Assert.True(IntellisenseManager.IsInclude("  include System."));
        Assert.False(IntellisenseManager.IsInclude("integer x;"));
        Assert.False(IntellisenseManager.IsInclude("include \"x"));
    }

    [Fact]
    public void IsInTypeDeclaration()
    {
        // A keyword inside a string literal must not count as a declaration.
        Assert.True(IntellisenseManager.IsInTypeDeclaration("    public class A : "));
        Assert.False(IntellisenseManager.IsInTypeDeclaration("    string s = \"class \";"));
        Assert.False(IntellisenseManager.IsInTypeDeclaration("    total = 1;"));
    }

    [Fact]
    public void IsInAssignement()
    {
        // Each position here equals the line's length, the caret at the end of the typed text.
        Assert.True(IntellisenseManager.IsInAssignement("    x = ", 8));
        Assert.False(IntellisenseManager.IsInAssignement("    x + ", 8));
    }

    [Fact]
    public void IsInAttach()
    {
        Assert.True(IntellisenseManager.IsInAttach("    self.Click += ", 18));
        Assert.True(IntellisenseManager.IsInAttach("    self.Click -= ", 18));
        Assert.False(IntellisenseManager.IsInAttach("    self.x = ", 13));
    }

    [Fact]
    public void IsInAutoComplete()
    {
        Assert.True(IntellisenseManager.IsInAutoComplete("    self.Te", 11));
        Assert.False(IntellisenseManager.IsInAutoComplete("    self Te", 11));
    }

    [Fact]
    public void GetWordBeforePosition()
    {
        // Position 14 is the final t of Text; with false the whole dotted chain comes back, with
        // true only the part after the last dot.
        Assert.Equal("self.Text", IntellisenseManager.GetWordBeforePosition("  x = self.Text.", 14, false));
        Assert.Equal("Text", IntellisenseManager.GetWordBeforePosition("  x = self.Text.", 14, true));
        Assert.Equal("self", IntellisenseManager.GetWordBeforePosition("self.", 3, true));
    }

    [Fact]
    public void GetEventHandler()
    {
        Assert.Equal("self.Click", IntellisenseManager.GetEventHandler("    self.Click  += "));
    }
}
