/*
 * Tests Form1's startup and its Options, About, New and Online Help menu handlers through a
 * Driver. The Driver calls each handler and acts on the dialogs it opens through queued answers.
 * Some tests first open a map with XmlViewerTests.Open so there is a temp map file to work on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Map.Tests
{
	public class ProgramTests
	{
		[Fact]
		public void LoadSizesOutputToPreviewAndEmptiesTempFolder()
		{
			string sTemp = Path.Combine(Path.GetTempPath(), "XmlaMapSdk");
			Directory.CreateDirectory(sTemp);
			// A leftover file in the temp folder shows that starting the form deletes the whole
			// folder, not just its contents.
			File.WriteAllText(Path.Combine(sTemp, "old.xml"), "");
			using (Driver d = new Driver())
			{
				Control oBrowser = d.Get<Control>("axWebBrowser1");
				// The output size defaults to the preview control's size less 15 on each side.
				Assert.Equal((oBrowser.Width - 15).ToString(), d.Text("txtWidth"));
				Assert.Equal((oBrowser.Height - 15).ToString(), d.Text("txtHeight"));
				Assert.Equal(0, d.Get<ComboBox>("cboProjection").SelectedIndex);
				Assert.False(Directory.Exists(sTemp));
				Assert.Equal(4, d.Get<TabControl>("tcTabControl1").TabCount);
			}
		}

		/// <summary>
		/// Builds a dialog answer that swaps "Ohio" for "Iowa" in the Options text and then presses
		/// the named button, whose DialogResult closes the form.
		/// </summary>
		private static Action<Form> EditOptions(string sButton)
		{
			return delegate (Form oForm)
			{
				TextBox txtXml = (TextBox)oForm.Controls["txtXml"];
				txtXml.Text = txtXml.Text.Replace("Ohio", "Iowa");
				((Button)oForm.Controls[sButton]).PerformClick();
			};
		}

		[Fact]
		public void OptionsOkWritesEditedMapAndCancelDoesNot()
		{
			using (Driver d = new Driver())
			{
				XmlViewerTests.Open(d);
				string sTemp = d.Get<string>("m_XmlFilePath");
				string sBefore = File.ReadAllText(sTemp);
				d.Click("miOptions_Click", EditOptions("btnCancel"));
				Assert.Equal(sBefore, File.ReadAllText(sTemp));
				// Clearing the browser's Text makes the Contains check below prove that OK
				// navigated the preview again.
				d.Get<Control>("axWebBrowser1").Text = "";
				d.Click("miOptions_Click", EditOptions("btnOK"));
				Assert.Equal(sBefore.Replace("Ohio", "Iowa"), File.ReadAllText(sTemp));
				Assert.Contains("MapViewer.htm?map=file://" + sTemp, d.Text("axWebBrowser1"));
			}
		}

		[Fact]
		public void AboutShowsNameAndVersion()
		{
			using (Driver d = new Driver())
			{
				string sText = "";
				d.Click("miAbout_Click", (Action<Form>)delegate (Form oForm)
				{
					foreach (Control oControl in oForm.Controls)
					{
						// Controls are read in the order they were added: the button, then the
						// version, then the name, giving "OK|Version x|Map Maker|".
						sText += oControl.Text + "|";
					}
					((Button)oForm.AcceptButton).PerformClick();
				});
				Assert.Contains("Version " + typeof(Form1).Assembly.GetName().Version + "|Map Maker|", sText);
				// After OK, only Form1 should still be open.
				Assert.Single(Application.OpenForms);
			}
		}

		[Fact]
		public void NewEmptiesFieldsAndPreview()
		{
			using (Driver d = new Driver())
			{
				XmlViewerTests.Open(d);
				d.Click("miNew_Click");
				Assert.Equal("", d.Text("txtXmlFile") + d.Text("txtImageFileName0") + d.Get<string>("m_XmlFilePath"));
				Assert.Equal("about:blank", d.Text("axWebBrowser1"));
			}
		}

		[Fact]
		public void OnlineHelpStartsIExploreWithHelpAddress()
		{
			using (Driver d = new Driver())
			{
				string sArgs = d.File("args");
				// A script is placed first on PATH under the name the handler starts; it writes
				// its arguments to a file the test can read.
				string sIExplore = d.File("bin/IExplore", "#!/bin/sh\necho \"$@\" > " + sArgs + "\n");
				Process.Start("chmod", "+x " + sIExplore).WaitForExit();
				string sPath = Environment.GetEnvironmentVariable("PATH");
				Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(sIExplore) + ":" + sPath);
				try
				{
					d.Click("miOnlineHelp_Click");
					// The started process runs on its own, so the test polls up to 100 times at
					// 100 ms, about ten seconds.
					for (int i = 0; i < 100 && !File.Exists(sArgs); i++)
					{
						Thread.Sleep(100);
					}
					Assert.Equal("http://www.mapsdk-help.example/help/mapSdk/MapSdk.htm\n", File.ReadAllText(sArgs));
				}
				finally
				{
					// PATH is restored even when an assertion fails, so later tests find their
					// normal programs.
					Environment.SetEnvironmentVariable("PATH", sPath);
				}
			}
		}
	}
}
