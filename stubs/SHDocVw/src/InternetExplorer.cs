// Stand-in for SHDocVw (COM interop of shdocvw.dll, "Microsoft Internet Controls"): a plain browser
// window that sends the request (a POST when post data is given) and shows the returned page as text.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace SHDocVw
{
	public interface InternetExplorer
	{
		bool Visible { get; set; }
		void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
	}

	public class InternetExplorerClass : InternetExplorer
	{
		private Form m_window;
		private TextBox m_page;

		public InternetExplorerClass()
		{
			m_window = new Form();
			m_window.Size = new Size(640, 480);
			m_page = new TextBox();
			m_page.Multiline = true;
			m_page.ReadOnly = true;
			m_page.ScrollBars = ScrollBars.Both;
			m_page.Dock = DockStyle.Fill;
			m_window.Controls.Add(m_page);
		}

		public bool Visible
		{
			get { return m_window.Visible; }
			set { if (value) m_window.Show(); else m_window.Hide(); }
		}

		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			string url = Convert.ToString(URL);
			m_window.Text = url;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				string headers = Headers as string;
				if (headers != null)
				{
					foreach (string line in headers.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
					{
						int colon = line.IndexOf(':');
						if (colon <= 0) continue;
						string name = line.Substring(0, colon).Trim();
						string value = line.Substring(colon + 1).Trim();
						if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = value;
						else request.Headers[name] = value;
					}
				}
				byte[] body = PostData as byte[];
				if (body != null)
				{
					request.Method = "POST";
					request.ContentLength = body.Length;
					using (Stream s = request.GetRequestStream())
						s.Write(body, 0, body.Length);
				}
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					m_page.Text = reader.ReadToEnd();
			}
			catch (WebException ex)
			{
				m_page.Text = ex.Message;
			}
		}
	}
}
