using System.IO;
using System.Reflection;

namespace Map
{
	/// <summary>
	/// File and text helpers for Form1.
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// The folder that holds the program, with no separator at the end.
		/// </summary>
		public static string GetAppPath()
		{
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}

		public static string GetTextFile(string sFilePath)
		{
			return File.ReadAllText(sFilePath);
		}

		/// <summary>
		/// Writes the text, replacing what was there.
		/// </summary>
		public static void CreateTextFile(string sFilePath, string sText)
		{
			File.WriteAllText(sFilePath, sText);
		}

		/// <summary>
		/// The text between the first sStart and the next sEnd after it; "" when either is
		/// missing.
		/// </summary>
		public static string RetriveNodeText(string sText, string sStart, string sEnd)
		{
			int iStart = sText.IndexOf(sStart);
			if (iStart == -1)
			{
				return "";
			}
			iStart += sStart.Length;
			int iEnd = sText.IndexOf(sEnd, iStart);
			if (iEnd == -1)
			{
				return "";
			}
			return sText.Substring(iStart, iEnd - iStart);
		}

		/// <summary>
		/// The value of sAttribute in a tag's text, quoted with " or ', or bare up to a space or
		/// &gt;; "" when it is absent. sAttribute= is found as written.
		/// </summary>
		public static string GetInnerText(string sTag, string sAttribute)
		{
			string sStart = sAttribute + "=";
			int iStart = sTag.IndexOf(sStart);
			if (iStart == -1)
			{
				return "";
			}
			iStart += sStart.Length;
			if (iStart < sTag.Length && (sTag[iStart] == '"' || sTag[iStart] == '\''))
			{
				return RetriveNodeText(sTag.Substring(iStart + 1), "", sTag[iStart].ToString());
			}
			int iEnd = sTag.IndexOfAny(new char[] { ' ', '>' }, iStart);
			if (iEnd == -1)
			{
				iEnd = sTag.Length;
			}
			return sTag.Substring(iStart, iEnd - iStart);
		}

		/// <summary>
		/// The text with what stands between the first sStart and the sEnd after it replaced by
		/// sValue.
		/// </summary>
		public static string InsertNodeText(string sText, string sStart, string sEnd, string sValue)
		{
			int iStart = sText.IndexOf(sStart);
			if (iStart == -1)
			{
				return sText;
			}
			iStart += sStart.Length;
			int iEnd = sText.IndexOf(sEnd, iStart);
			if (iEnd == -1)
			{
				return sText;
			}
			return sText.Substring(0, iStart) + sValue + sText.Substring(iEnd);
		}
	}
}
