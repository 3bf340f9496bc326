// A plain stand-in for Internet Explorer's browser control (AxSHDocVw and mshtml), a host program
// that cannot run here. It renders nothing and runs no page script: Navigate2 keeps the address
// in Text and gives a fresh document, and execScript applies statements of the form
// id.innerHTML = 'value' to that document, then raises CommandStateChange, as the viewer page
// does when a region is clicked.
using System;
using System.Collections;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class DWebBrowserEvents2_CommandStateChangeEvent
	{
	}

	public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private mshtml.HTMLDocumentClass m_oDocument;

		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;

		public AxWebBrowser()
		{
			m_oDocument = new mshtml.HTMLDocumentClass(this);
		}
		public ContainerControl ContainingControl { get; set; }
		public AxHost.State OcxState { get; set; }
		public object Document { get { return m_oDocument; } }
		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
		/// <summary>
		/// Keeps the address in Text and starts a fresh document.
		/// </summary>
		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			Text = Convert.ToString(URL);
			m_oDocument = new mshtml.HTMLDocumentClass(this);
		}
		/// <summary>
		/// Raises CommandStateChange; the document calls it after a script has run.
		/// </summary>
		public void RaiseCommandStateChange()
		{
			if (CommandStateChange != null)
			{
				CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent());
			}
		}
	}
}

namespace mshtml
{
	public interface IHTMLElement
	{
		string innerHTML { get; set; }
	}

	public interface IHTMLWindow2
	{
		object execScript(string code, string language);
	}

	public interface IHTMLDocument2
	{
		IHTMLWindow2 parentWindow { get; }
	}

	public class HTMLElementClass : IHTMLElement
	{
		public string innerHTML { get; set; }
	}

	/// <summary>
	/// The document and its window. Elements exist once a script has set them.
	/// </summary>
	public class HTMLDocumentClass : IHTMLDocument2, IHTMLWindow2
	{
		private AxSHDocVw.AxWebBrowser m_oBrowser;
		private Hashtable m_hElements = new Hashtable();

		public HTMLDocumentClass(AxSHDocVw.AxWebBrowser oBrowser)
		{
			m_oBrowser = oBrowser;
		}
		public IHTMLWindow2 parentWindow { get { return this; } }
		public IHTMLElement getElementById(string v)
		{
			return (IHTMLElement)m_hElements[v];
		}
		/// <summary>
		/// Applies each id.innerHTML = 'value' statement and ignores any other script.
		/// </summary>
		public object execScript(string code, string language)
		{
			foreach (Match oMatch in Regex.Matches(code, @"(\w+)\.innerHTML\s*=\s*'([^']*)'"))
			{
				string sId = oMatch.Groups[1].Value;
				if (m_hElements[sId] == null)
				{
					m_hElements[sId] = new HTMLElementClass();
				}
				((IHTMLElement)m_hElements[sId]).innerHTML = oMatch.Groups[2].Value;
			}
			m_oBrowser.RaiseCommandStateChange();
			return null;
		}
	}
}
