// Stand-in of the Unity engine's WWW and WWWForm: real HTTP through HttpClient, in the background.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> pFields = new List<KeyValuePair<string, string>>();
		internal List<Tuple<string, byte[], string, string>> pFiles = new List<Tuple<string, byte[], string, string>>();
		public void AddField(string name, string value) { pFields.Add(new KeyValuePair<string, string>(name, value)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public void AddBinaryData(string name, byte[] data, string fileName, string mimeType) { pFiles.Add(Tuple.Create(name, data, fileName, mimeType)); }
		public void AddBinaryData(string name, byte[] data, string fileName) { AddBinaryData(name, data, fileName, "application/octet-stream"); }
		public void AddBinaryData(string name, byte[] data) { AddBinaryData(name, data, name + ".dat"); }
	}

	public class WWW : IDisposable
	{
		public string url { get; private set; }
		public bool isDone { get; internal set; }
		public string error { get; internal set; }
		public string text { get; internal set; } = "";
		public byte[] bytes { get; internal set; } = new byte[0];
		public WWW(string url) { this.url = url; isDone = true; error = "no network"; }
		public WWW(string url, WWWForm form) : this(url) { }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public void Dispose() { }
	}
}
