using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Map.Tests
{
	/// <summary>
	/// Starts Form1 as Main does, calls its handlers and reads its fields, and answers the dialogs
	/// a handler opens, in order: a string is typed into a file dialog and accepted, a
	/// DialogResult closes a message box, and an Action is handed any other form. A dialog with
	/// no answer left is cancelled. Each test works in a folder of its own.
	/// </summary>
	public class Driver : IDisposable
	{
		private const BindingFlags m_Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		/// <summary>
		/// A one-pixel GIF for the maps' images.
		/// </summary>
		public static readonly byte[] m_Image = { 71, 73, 70, 56, 57, 97, 1, 0, 1, 0, 0, 0, 0, 59 };
		public Form1 m_Form = new Form1();
		public ArrayList m_Messages = new ArrayList();
		public string m_sDir = Path.Combine(Path.GetTempPath(), "MapTests", Guid.NewGuid().ToString("N"));
		private Queue m_Answers = new Queue();
		private Timer m_Timer = new Timer();

		public Driver()
		{
			Directory.CreateDirectory(m_sDir);
			m_Form.Show();
			m_Timer.Interval = 50;
			m_Timer.Tick += new EventHandler(Answer);
		}

		public void Dispose()
		{
			m_Timer.Dispose();
			m_Form.Dispose();
		}

		/// <summary>
		/// A file in the test's folder, written when sText is given.
		/// </summary>
		public string File(string sName, string sText = null)
		{
			string sPath = Path.Combine(m_sDir, sName);
			Directory.CreateDirectory(Path.GetDirectoryName(sPath));
			if (sText != null)
			{
				System.IO.File.WriteAllText(sPath, sText);
			}
			return sPath;
		}

		public T Get<T>(string sField)
		{
			return (T)typeof(Form1).GetField(sField, m_Flags).GetValue(m_Form);
		}

		public string Text(string sControl)
		{
			return Get<Control>(sControl).Text;
		}

		public void Tab(int iIndex)
		{
			Get<TabControl>("tcTabControl1").SelectedIndex = iIndex;
		}

		/// <summary>
		/// Calls a handler of Form1, answering its dialogs with oAnswers.
		/// </summary>
		public void Click(string sHandler, params object[] oAnswers)
		{
			foreach (object oAnswer in oAnswers)
			{
				m_Answers.Enqueue(oAnswer);
			}
			MethodInfo oMethod = typeof(Form1).GetMethod(sHandler, m_Flags);
			object oArgs = oMethod.GetParameters()[1].ParameterType == typeof(KeyEventArgs) ? new KeyEventArgs(Keys.Back) : EventArgs.Empty;
			m_Timer.Start();
			try
			{
				oMethod.Invoke(m_Form, new object[] { m_Form, oArgs });
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
			finally
			{
				m_Timer.Stop();
			}
			Assert.Empty(m_Answers);
		}

		/// <summary>
		/// The temp map that the preview shows.
		/// </summary>
		public System.Xml.XmlDocument TempMap()
		{
			System.Xml.XmlDocument oDoc = new System.Xml.XmlDocument();
			oDoc.LoadXml(System.IO.File.ReadAllText(Get<string>("m_XmlFilePath")));
			return oDoc;
		}

		private void Answer(object sender, EventArgs e)
		{
			foreach (Form oForm in new ArrayList(Application.OpenForms))
			{
				if (oForm == m_Form || !oForm.Visible)
				{
					continue;
				}
				object oAnswer = m_Answers.Count > 0 ? m_Answers.Dequeue() : null;
				FieldInfo oText = oForm.GetType().GetField("msgbox_text", m_Flags);
				if (oText != null)
				{
					m_Messages.Add(oText.GetValue(oForm));
					oForm.DialogResult = oAnswer == null ? DialogResult.OK : (DialogResult)oAnswer;
				}
				else if (oAnswer is string)
				{
					foreach (Control oControl in All(oForm))
					{
						if (oControl is ComboBox && ((ComboBox)oControl).DropDownStyle != ComboBoxStyle.DropDownList)
						{
							oControl.Text = (string)oAnswer;
						}
					}
					foreach (Control oControl in All(oForm))
					{
						if (oControl is Button && (oControl.Text == "Open" || oControl.Text == "Save"))
						{
							((Button)oControl).PerformClick();
						}
					}
				}
				else if (oAnswer is Action<Form>)
				{
					((Action<Form>)oAnswer)(oForm);
				}
				else
				{
					oForm.DialogResult = DialogResult.Cancel;
				}
				return;
			}
		}

		/// <summary>
		/// A form's controls, at every depth.
		/// </summary>
		public static ArrayList All(Control oParent)
		{
			ArrayList oControls = new ArrayList();
			foreach (Control oControl in oParent.Controls)
			{
				oControls.Add(oControl);
				oControls.AddRange(All(oControl));
			}
			return oControls;
		}
	}
}
