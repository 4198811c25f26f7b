// Stand-in of the game's PHP web backend (butterfly.php and the uploaded pictures), reached as an
// HTTP proxy: requests arrive with absolute URLs, whatever host they name. Kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ButterflyServers
{
	/// <summary>
	/// Serves one request per connection on its own task: it reads the request line, headers and a
	/// Content-Length body, then answers GETs of /butterfly/upload/NAME.png with the stored bytes
	/// and multipart POSTs to /butterfly.php with save, keep or get, under a lock on the entries;
	/// anything else gets 404.
	/// </summary>
	public class WebBackend
	{
		/// <summary>What is stored for a name: the picture (upload/NAME.png), the fps sent with it,
		/// and when it was last kept.</summary>
		class Entry { public byte[] pPng; public string pFps = ""; public DateTime pKept; }

		static readonly Encoding gLatin1 = Encoding.Latin1;
		readonly Dictionary<string, Entry> pEntries = new Dictionary<string, Entry>();
		TcpListener pListener;
		public int Port { get; private set; }

		/// <summary>Listens on 127.0.0.1 (port 0 takes a free one; Port tells which).</summary>
		public void Start(int port)
		{
			pListener = new TcpListener(IPAddress.Loopback, port);
			pListener.Start();
			Port = ((IPEndPoint)pListener.LocalEndpoint).Port;
			Task.Run(Accept);
		}

		public void Stop() { pListener.Stop(); }

		async Task Accept()
		{
			while (true)
			{
				TcpClient vClient;
				try { vClient = await pListener.AcceptTcpClientAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Serve(vClient));
			}
		}

		void Serve(TcpClient nClient)
		{
			using (nClient)
			using (NetworkStream vStream = nClient.GetStream())
			{
				try
				{
					string[] vRequest = ReadLine(vStream).Split(' ');
					Dictionary<string, string> vHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (string h = ReadLine(vStream); h != ""; h = ReadLine(vStream))
					{
						int c = h.IndexOf(':');
						if (c > 0) vHeaders[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
					}
					string vLength;
					byte[] vBody = new byte[vHeaders.TryGetValue("Content-Length", out vLength) ? int.Parse(vLength) : 0];
					for (int n = 0; n < vBody.Length;)
					{
						int r = vStream.Read(vBody, n, vBody.Length - n);
						if (r <= 0) throw new EndOfStreamException();
						n += r;
					}
					string vType;
					vHeaders.TryGetValue("Content-Type", out vType);
					int vStatus = 200;
					byte[] vAnswer = Answer(vRequest[0], new Uri(vRequest[1], UriKind.RelativeOrAbsolute), vType, vBody, ref vStatus);
					string vHead = "HTTP/1.1 " + vStatus + (vStatus == 200 ? " OK" : " Not Found") + "\r\nContent-Length: " + vAnswer.Length
						+ "\r\nContent-Type: " + (vStatus == 200 && vRequest[0] == "GET" ? "image/png" : "text/plain") + "\r\nConnection: close\r\n\r\n";
					vStream.Write(gLatin1.GetBytes(vHead));
					vStream.Write(vAnswer);
				}
				// a connection closed early (socket errors come wrapped in IOException); other faults fault the Task
				catch (IOException) { }
				catch (ObjectDisposedException) { }
			}
		}

		static string ReadLine(Stream nStream)
		{
			StringBuilder vLine = new StringBuilder();
			for (int b = nStream.ReadByte(); b != '\n'; b = nStream.ReadByte())
			{
				if (b < 0) throw new EndOfStreamException();
				if (b != '\r') vLine.Append((char)b);
			}
			return vLine.ToString();
		}

		byte[] Answer(string nMethod, Uri nUrl, string nType, byte[] nBody, ref int nStatus)
		{
			string vPath = nUrl.IsAbsoluteUri ? nUrl.AbsolutePath : nUrl.OriginalString.Split('?')[0];
			lock (pEntries)
			{
				Entry e;
				if (nMethod == "GET" && vPath.Contains("/butterfly/upload/") && vPath.EndsWith(".png"))
				{
					string vName = Uri.UnescapeDataString(vPath.Substring(vPath.LastIndexOf('/') + 1));
					vName = vName.Substring(0, vName.Length - 4);
					if (pEntries.TryGetValue(vName, out e) && e.pPng != null) return e.pPng;
				}
				else if (nMethod == "POST" && vPath.EndsWith("/butterfly.php"))
				{
					Dictionary<string, byte[]> vForm = Multipart(nType, nBody);
					string vAction = Field(vForm, "action"), vName = Field(vForm, "name");
					if (!pEntries.TryGetValue(vName, out e)) e = new Entry();
					string vText = null;
					if (vAction == "save" && vForm.ContainsKey("file"))
					{
						e.pPng = vForm["file"];
						e.pFps = Field(vForm, "fps");
						vText = "saved upload/" + vName + ".png";
					}
					else if (vAction == "keep")
					{
						e.pKept = DateTime.UtcNow;
						vText = "kept " + vName;
					}
					else if (vAction == "get")
						vText = "name=" + vName + "&picture=" + (e.pPng != null ? "upload/" + vName + ".png" : "") + "&fps=" + e.pFps + "&kept=" + (e.pKept == default(DateTime) ? "" : e.pKept.ToString("u"));
					if (vText != null)
					{
						if (vAction != "get") pEntries[vName] = e;
						return Encoding.UTF8.GetBytes(vText);
					}
				}
			}
			nStatus = 404;
			return gLatin1.GetBytes("not found");
		}

		static string Field(Dictionary<string, byte[]> nForm, string nName)
		{
			byte[] v;
			return nForm.TryGetValue(nName, out v) ? Encoding.UTF8.GetString(v) : "";
		}

		/// <summary>The parts of a multipart/form-data body by name (files as their bytes).</summary>
		static Dictionary<string, byte[]> Multipart(string nType, byte[] nBody)
		{
			Dictionary<string, byte[]> vParts = new Dictionary<string, byte[]>();
			int b = nType == null ? -1 : nType.IndexOf("boundary=");
			if (b < 0) return vParts;
			string vBoundary = "--" + nType.Substring(b + 9).Trim('"');
			// Latin-1 keeps one char per byte, so the binary parts come back unchanged.
			string vBody = gLatin1.GetString(nBody);
			foreach (string p in vBody.Split(vBoundary))
			{
				int h = p.IndexOf("\r\n\r\n");
				if (h < 0) continue;
				string vHead = p.Substring(0, h);
				int n = vHead.IndexOf("name=");
				if (n < 0) continue;
				string vName = vHead.Substring(n + 5).Split(';', '\r')[0].Trim('"');
				string vValue = p.Substring(h + 4);
				if (vValue.EndsWith("\r\n")) vValue = vValue.Substring(0, vValue.Length - 2);
				vParts[vName] = gLatin1.GetBytes(vValue);
			}
			return vParts;
		}
	}
}
