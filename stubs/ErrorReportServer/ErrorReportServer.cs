// Stand-in for the error report web service that PrireLor uploads its error reports to; the
// real service can't be had. It answers the three SOAP 1.1 calls of
// PrireLor.TransferErrorReport.ErrorReportService (TransferStart, TransferChunk, TransferFinish)
// over plain HTTP on 127.0.0.1, keeps each upload by its session cookie and writes each finished
// upload under its own name into a folder.
// Start: mono ErrorReportServer.exe <port> <folder>

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace ErrorReportServer
{
	public class Server
	{
		private const string ServiceNamespace = "http://tempuri.org/";
		private const string SessionCookie = "session";
		private HttpListener listener = new HttpListener();
		private string folder;
		private Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();

		private class Upload
		{
			public string FileName;
			public int FileSize;
			public int ChunkSize;
			public int Chunks;
			public MemoryStream Data = new MemoryStream();
		}

		public Server(int port, string folder)
		{
			this.folder = folder;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		static void Main(string[] args)
		{
			new Server(int.Parse(args[0]), args[1]).Start();
			Console.WriteLine("Error report server on http://127.0.0.1:{0}/, writing to {1}", args[0], args[1]);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			Directory.CreateDirectory(folder);
			listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;	// stopped
				}
				try
				{
					Answer(context);
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private void Answer(HttpListenerContext context)
		{
			XmlDocument request = new XmlDocument();
			request.Load(context.Request.InputStream);
			XmlElement call = (XmlElement)request.DocumentElement["Body", "http://schemas.xmlsoap.org/soap/envelope/"].FirstChild;
			string fileName = call["fileName", ServiceNamespace].InnerText;
			Cookie cookie = context.Request.Cookies[SessionCookie];
			string session = cookie == null ? null : cookie.Value;

			bool result;
			if (call.LocalName == "TransferStart")
			{
				if (session == null)
				{
					session = Guid.NewGuid().ToString("N");
					context.Response.AppendCookie(new Cookie(SessionCookie, session, "/"));
				}
				result = TransferStart(session, fileName, Number(call, "fileSize"), Number(call, "chunkSize"));
			}
			else if (call.LocalName == "TransferChunk")
				result = TransferChunk(session, fileName, Convert.FromBase64String(call["data", ServiceNamespace].InnerText), Number(call, "chunkCount"));
			else if (call.LocalName == "TransferFinish")
				result = TransferFinish(session, fileName, Number(call, "chunkCount"));
			else
				throw new InvalidOperationException("Unknown call " + call.LocalName);

			Console.WriteLine("{0} {1}: {2}", call.LocalName, fileName, result);
			string name = call.LocalName;
			byte[] body = Encoding.UTF8.GetBytes(string.Format(
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
				"<{0}Response xmlns=\"{1}\"><{0}Result>{2}</{0}Result></{0}Response></soap:Body></soap:Envelope>",
				name, ServiceNamespace, result ? "true" : "false"));
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
		}

		private static int Number(XmlElement call, string name)
		{
			return XmlConvert.ToInt32(call[name, ServiceNamespace].InnerText);
		}

		private bool TransferStart(string session, string fileName, int fileSize, int chunkSize)
		{
			if (fileSize < 0 || chunkSize <= 0)
				return false;
			Upload upload = new Upload();
			upload.FileName = fileName;
			upload.FileSize = fileSize;
			upload.ChunkSize = chunkSize;
			uploads[session] = upload;
			return true;
		}

		private bool TransferChunk(string session, string fileName, byte[] data, int chunkCount)
		{
			Upload upload = Find(session, fileName);
			if (upload == null || chunkCount != (upload.FileSize + upload.ChunkSize - 1) / upload.ChunkSize
				|| upload.Chunks >= chunkCount || data.Length > upload.ChunkSize || upload.Data.Length + data.Length > upload.FileSize)
				return false;
			upload.Data.Write(data, 0, data.Length);
			upload.Chunks++;
			return true;
		}

		private bool TransferFinish(string session, string fileName, int chunkCount)
		{
			Upload upload = Find(session, fileName);
			if (upload == null)
				return false;
			uploads.Remove(session);
			if (upload.Chunks != chunkCount || upload.Data.Length != upload.FileSize)
				return false;
			File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(fileName)), upload.Data.ToArray());
			return true;
		}

		private Upload Find(string session, string fileName)
		{
			Upload upload;
			if (session == null || !uploads.TryGetValue(session, out upload) || upload.FileName != fileName)
				return null;
			return upload;
		}
	}
}
