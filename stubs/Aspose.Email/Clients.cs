// Replacement for Aspose.Email's IMAP and EWS clients (Aspose.Email is paid and not served): the
// members src/ calls. IMAP hands on to MailKit; EWS speaks SOAP to the given URL over HttpClient.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;

namespace Aspose.Email.Clients
{
	public enum SecurityOptions { None, SSLExplicit, SSLImplicit, Auto }

	/// <summary>A credential that signs in with an OAuth access token.</summary>
	public class OAuthNetworkCredential : NetworkCredential
	{
		public string AccessToken { get; }
		public OAuthNetworkCredential(string accessToken) { AccessToken = accessToken; }
	}
}

namespace Aspose.Email.Clients.Imap
{
	public class ImapClient : IDisposable
	{
		readonly string host, user, password;
		readonly int port;
		readonly MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();

		public ImapClient(string host, int port, string user, string password)
		{
			this.host = host;
			this.port = port;
			this.user = user;
			this.password = password;
		}

		public int Timeout { get => client.Timeout; set => client.Timeout = value; }
		public Aspose.Email.Clients.SecurityOptions SecurityOptions { get; set; } = Aspose.Email.Clients.SecurityOptions.Auto;
		public string AccessToken { get; set; }

		/// <summary>The MailKit client, connected and signed in when first needed.</summary>
		public MailKit.Net.Imap.ImapClient CurrentConnection
		{
			get
			{
				if (!client.IsConnected)
				{
					var socket = SecurityOptions switch
					{
						Aspose.Email.Clients.SecurityOptions.None => SecureSocketOptions.None,
						Aspose.Email.Clients.SecurityOptions.SSLExplicit => SecureSocketOptions.StartTls,
						Aspose.Email.Clients.SecurityOptions.SSLImplicit => SecureSocketOptions.SslOnConnect,
						_ => SecureSocketOptions.Auto,
					};
					client.Connect(host, port, socket);
				}
				if (!client.IsAuthenticated)
				{
					if (AccessToken != null)
						client.Authenticate(new SaslMechanismOAuth2(user, AccessToken));
					else
						client.Authenticate(user, password);
				}
				return client;
			}
		}

		public string Delimiter => CurrentConnection.PersonalNamespaces.FirstOrDefault()?.DirectorySeparator.ToString() ?? "/";
		/// <summary>The folder selected through this client: none, as the program selects no folder.</summary>
		public string CurrentFolder { get; private set; }

		public bool ExistFolder(string name)
		{
			try
			{
				CurrentConnection.GetFolder(name);
				return true;
			}
			catch (FolderNotFoundException)
			{
				return false;
			}
		}

		/// <summary>Creates the last level of the path under its parent, or under the personal namespace.</summary>
		public void CreateFolder(string name)
		{
			var connection = CurrentConnection;
			int index = name.LastIndexOf(Delimiter, StringComparison.Ordinal);
			IMailFolder parent = index == -1 ? connection.GetFolder(connection.PersonalNamespaces[0]) : connection.GetFolder(name.Substring(0, index));
			parent.Create(name.Substring(index + 1), true);
		}

		public void Dispose()
		{
			if (client.IsConnected)
				client.Disconnect(true);
			client.Dispose();
		}
	}
}

namespace Aspose.Email.Clients.Exchange
{
	public class ExchangeMailboxInfo
	{
		public string InboxUri { get; internal set; }
	}
}

namespace Aspose.Email.Clients.Exchange.WebService
{
	using Aspose.Email.Clients.Exchange;

	public interface IEWSClient
	{
		bool UseSlashAsFolderSeparator { get; set; }
		ExchangeMailboxInfo GetMailboxInfo(string address);
	}

	public static class EWSClient
	{
		/// <summary>Throws unless the server at the URL answers an EWS request with the credential.</summary>
		public static IEWSClient GetEWSClient(string url, NetworkCredential credential)
		{
			var client = new EwsSoapClient(url, credential);
			client.Send("<m:GetFolder><m:FolderShape><t:BaseShape>IdOnly</t:BaseShape></m:FolderShape><m:FolderIds><t:DistinguishedFolderId Id=\"msgfolderroot\"/></m:FolderIds></m:GetFolder>");
			return client;
		}

		class EwsSoapClient : IEWSClient
		{
			const string Types = "http://schemas.microsoft.com/exchange/services/2006/types";
			readonly string url;
			readonly HttpClient http = new HttpClient();

			public EwsSoapClient(string url, NetworkCredential credential)
			{
				this.url = url;
				string token = credential is OAuthNetworkCredential oauth ? oauth.AccessToken : null;
				http.DefaultRequestHeaders.Authorization = token != null
					? new AuthenticationHeaderValue("Bearer", token)
					: new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password)));
			}

			/// <summary>
			/// The flag is only stored and nothing in this stub reads it, unlike Aspose, where
			/// setting it makes folder paths use a slash as their separator.
			/// </summary>
			public bool UseSlashAsFolderSeparator { get; set; }

			public XDocument Send(string body)
			{
				string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
					"xmlns:t=\"" + Types + "\" xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
				HttpResponseMessage response = http.PostAsync(url, new StringContent(envelope, Encoding.UTF8, "text/xml")).Result;
				response.EnsureSuccessStatusCode();
				XDocument answer = XDocument.Parse(response.Content.ReadAsStringAsync().Result);
				var error = answer.Descendants().FirstOrDefault(e => (string)e.Attribute("ResponseClass") == "Error");
				if (error != null)
					throw new InvalidOperationException(error.Value);
				return answer;
			}

			public ExchangeMailboxInfo GetMailboxInfo(string address)
			{
				XDocument answer = Send("<m:GetFolder><m:FolderShape><t:BaseShape>IdOnly</t:BaseShape></m:FolderShape><m:FolderIds><t:DistinguishedFolderId Id=\"inbox\"><t:Mailbox><t:EmailAddress>" +
					SecurityElement(address) + "</t:EmailAddress></t:Mailbox></t:DistinguishedFolderId></m:FolderIds></m:GetFolder>");
				return new ExchangeMailboxInfo { InboxUri = (string)answer.Descendants(XName.Get("FolderId", Types)).FirstOrDefault()?.Attribute("Id") };
			}

			static string SecurityElement(string text) => System.Security.SecurityElement.Escape(text);
		}
	}
}
