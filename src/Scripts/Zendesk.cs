/*
 * Files support tickets through HTTP posts that carry a Basic authorization header. Start builds
 * that header, and Init resets the list of upload tokens. UploadAttachment posts raw bytes and
 * keeps the token parsed from the reply, and the stack-trace overload of CreateTicket attaches
 * every kept token. Each ticket is Json.NET JSON with a subject, a device report body, tags, type
 * problem and priority high, and results and errors are only logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using GameKit.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Scripts.Game;
using UnityEngine;

namespace Scripts
{
	public class Zendesk : MonoBehaviour
	{
		private static readonly ILog log = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		public string userName;
		public string apiToken;
		public string ticketUrl;
		public string uploadUrl;
		public string appName;
		/// <summary>
		/// Start sets this to "Basic " plus the Base64 of the ASCII bytes of
		/// "userName/token:apiToken", and it stays null until Start runs.
		/// </summary>
		private string authorization;
		/// <summary>
		/// Only Init creates this list, so Init must run before UploadAttachment or the stack-trace
		/// CreateTicket; calling Init again drops earlier tokens.
		/// </summary>
		private List<string> uploadTokens;

		public void Start()
		{
			var userNameToken = string.Format("{0}/token:{1}", userName, apiToken);
			authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userNameToken));
		}

		public void Init()
		{
			uploadTokens = new List<string>();
		}

		public IEnumerator UploadAttachment(byte[] bytes, string fileName, string contentType)
		{
			var headers = new Dictionary<string, string>
			{
				{"Content-Type", contentType},
				{"Authorization", authorization}
			};

			// The file name goes into the filename query parameter and the bytes form the post
			// body; a failed post is only logged and adds no token.
			var www = new WWW(string.Format("{0}?filename={1}", uploadUrl, fileName), bytes, headers);
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				ProcessUpload(www.text);
			}
			else
			{
				log.Info(www.error);
			}
		}

		public IEnumerator CreateTicket(string message, DateTime dateTime)
		{
			var headers = new Dictionary<string, string>
			{
				{"Content-Type", "application/json"},
				{"Authorization", authorization}
			};

			var www = new WWW(ticketUrl, CreateJsonBytes(message, dateTime), headers);
			yield return www;
			log.Info(!string.IsNullOrEmpty(www.error) ? www.error : www.text);
		}

		public IEnumerator CreateTicket(string message, string stackTrace)
		{
			var headers = new Dictionary<string, string>
			{
				{"Content-Type", "application/json"},
				{"Authorization", authorization}
			};

			var www = new WWW(ticketUrl, CreateJsonBytes(message, stackTrace), headers);
			yield return www;
			log.Info(!string.IsNullOrEmpty(www.error) ? www.error : www.text);
		}

		private byte[] CreateJsonBytes(string message, DateTime dateTime)
		{
			// Crash ticket: the subject appends dateTime in the universal full format (U), and no
			// uploads are attached.
			var jsonObject = new JObject(
				new JProperty("ticket",
					new JObject(
						new JProperty("subject", string.Format("{0} - CrashReport {1:U}", appName, dateTime)),
						new JProperty("comment",
							new JObject(
								new JProperty("body", CreateMessageBody(message)))),
						new JProperty("tags", CreateTags()),
						new JProperty("type", "problem"),
						new JProperty("priority", "high"))));
			// ASCII encoding turns any non-ASCII character in the JSON into '?'.
			return Encoding.ASCII.GetBytes(jsonObject.ToString());
		}

		private byte[] CreateJsonBytes(string message, string stackTrace)
		{
			// The subject is appName and message, the stack trace becomes the body, and all tokens
			// gathered so far are listed under uploads.
			var jsonObject = new JObject(
				new JProperty("ticket",
					new JObject(
						new JProperty("subject", string.Format("{0} - {1}", appName, message)),
						new JProperty("comment",
							new JObject(
								new JProperty("body", CreateMessageBody(stackTrace)),
								new JProperty("uploads", GetUploads()))),
						new JProperty("tags", CreateTags()),
						new JProperty("type", "problem"),
						new JProperty("priority", "high"))));
			return Encoding.ASCII.GetBytes(jsonObject.ToString());
		}

		private JArray CreateTags()
		{
			// Tags are the lowercased platform and system language names plus the build version;
			// for example, Android and English give "android" and "english".
			return new JArray
			{
				Application.platform.ToString().ToLower(),
				Application.systemLanguage.ToString().ToLower(),
				BuildManifest.Version
			};
		}

		private JArray GetUploads()
		{
			var jsonUploads = new JArray();
			foreach (var token in uploadTokens)
			{
				jsonUploads.Add(token);
			}

			return jsonUploads;
		}

		private string CreateMessageBody(string message)
		{
			var body = new StringBuilder();
			body.AppendLine(string.Format("Unity {0}", Application.unityVersion));
			body.AppendLine(string.Format("Platform {0}", Application.platform));
			body.AppendLine(string.Format("Device {0}", SystemInfo.deviceModel));
			body.AppendLine(string.Format("Sys Mem {0}", SystemInfo.systemMemorySize));
			body.AppendLine(string.Format("OS {0}", SystemInfo.operatingSystem));
			body.AppendLine(string.Format("Graphics {0} {1}", SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceVersion));
			body.AppendLine(string.Format("Language {0}", Application.systemLanguage));
			body.AppendLine(string.Format("Build V{0}", BuildManifest.Version));
			DateTime date;
			// The build start time is shown in full date and short time format when it parses, and
			// as raw text otherwise.
			if (DateTime.TryParse(BuildManifest.BuildStartTime, out date))
			{
				body.AppendLine(string.Format("Built {0:f}", date));
			}
			else
			{
				body.AppendLine(string.Format("Built {0}", BuildManifest.BuildStartTime));
			}

			body.AppendLine(string.Format("Git Revision V{0}", BuildManifest.Revision));
			body.AppendLine(string.Format("Resolution {0}x{1}", Screen.width, Screen.height));
			// Two blank lines separate the device report from the message.
			body.AppendLine();
			body.AppendLine();
			body.Append(message);
			return body.ToString();
		}

		/// <summary>
		/// Parses an upload reply and appends the token found at upload.token for later tickets.
		/// </summary>
		private void ProcessUpload(string text)
		{
			log.Method(text);
			using (var stringReader = new StringReader(text))
			{
				using (var reader = new JsonTextReader(stringReader))
				{
					var root = JObject.Load(reader);
					if (root == null)
					{
						return;
					}

					// Save token
					uploadTokens.Add(root["upload"]["token"].Value<String>());
				}
			}
		}
	}
}
