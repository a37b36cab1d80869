// Stands in for the mshtml interop interfaces of the Internet Explorer WebBrowser (Microsoft.mshtml),
// which no package serves here: only the members frmHelp calls. No browser document implements them
// under Mono, so frmHelp's find-in-page skips the highlighting.
namespace mshtml
{
	public interface IHTMLDocument2
	{
		object body { get; }
	}

	public interface IHTMLBodyElement
	{
		IHTMLTxtRange createTextRange();
	}

	public interface IHTMLTxtRange
	{
		string htmlText { get; }
		bool findText(string String, int count, int Flags);
		void pasteHTML(string html);
		void scrollIntoView(bool fStart);
	}
}
