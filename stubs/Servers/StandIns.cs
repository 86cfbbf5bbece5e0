// Stands in for the servers the game talks to, which are not rebuilt: the game's own server
// (DBConnector's commands: registration by SMS code, resources per number, prize rolls, and the
// billing answers it relays), the telco check (a number's telco from its prefix) and the promo
// code check. One HttpListener on 127.0.0.1, a free port, state kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Servers
{
	public class StandIns
	{
		public class Account
		{
			public string code, device, status;
			public int gems, coins;
		}

		// Billing: what VERIFYSUBSCRIPTION says for a number that has not subscribed, and
		// whether AUTOSUBSCRIBE is accepted (which makes the number "Subscribed").
		public string SubscriptionStatus = "Expired";
		public bool AutoSubscribeAccepted = false;
		// Every service answers HTTP 500 while this is set.
		public bool Failing = false;
		// FETCHPRIZE picks one of these at random.
		public string[] Prizes = { "0", "0", "0", "1", "1", "1", "P10", "P20", "LOAD50" };
		// The SMS messages sent to players (where they read their verification code).
		public List<string> Messages = new List<string>();
		public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
		// Promo codes given out; true once used.
		public Dictionary<string, bool> PromoCodes = new Dictionary<string, bool>();

		public string BaseURL { get; private set; }
		public string GameURL { get { return BaseURL + "game"; } }
		public string TelcoURL { get { return BaseURL + "telco"; } }
		public string PromoURL { get { return BaseURL + "promo"; } }

		static readonly string[] globe = { "0905", "0906", "0915", "0916", "0917", "0926", "0927", "0935", "0936", "0945", "0975", "0977" };
		static readonly string[] smart = { "0918", "0919", "0920", "0921", "0928", "0929", "0939", "0946", "0947", "0949", "0998", "0999" };

		HttpListener listener;
		Random random = new Random();

		public string Start()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			BaseURL = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(BaseURL);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
			return BaseURL;
		}

		public void Stop()
		{
			listener.Close();
		}

		public void AddPromoCode(string code)
		{
			lock(this)
				PromoCodes[code] = false;
		}

		public static string Telco(string number)
		{
			string prefix = number == null || number.Length < 4 ? "" : number.Substring(0, 4);
			return Array.IndexOf(globe, prefix) >= 0 ? "globe" : Array.IndexOf(smart, prefix) >= 0 ? "smart" : "unknown";
		}

		void Serve()
		{
			while(true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch(Exception) { return; }
				try { Answer(context); }
				catch(Exception) {}	// Stop closed the listener while this request was being answered
			}
		}

		void Answer(HttpListenerContext context)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach(string pair in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&'))
			{
				string[] kv = pair.Split('=', 2);
				form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
			string reply;
			lock(this)
				reply = Failing ? null : context.Request.Url.AbsolutePath == "/game" ? Game(form)
					: context.Request.Url.AbsolutePath == "/telco" ? Telco(Field(form, "n"))
					: context.Request.Url.AbsolutePath == "/promo" ? Promo(Field(form, "number"), Field(form, "code")) : null;
			context.Response.StatusCode = reply != null ? 200 : Failing ? 500 : 404;
			byte[] body = Encoding.UTF8.GetBytes(reply ?? "error");
			context.Response.ContentType = "text/plain";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		static string Field(Dictionary<string, string> form, string key)
		{
			string value;
			return form.TryGetValue(key, out value) ? value : "";
		}

		Account AccountOf(string number)
		{
			Account account;
			if(!Accounts.TryGetValue(number, out account))
				Accounts[number] = account = new Account();
			return account;
		}

		static string Reply(bool result, string message, string more = "")
		{
			return "result=" + (result ? "true" : "false") + "\nmessage=" + message + "\n" + more;
		}

		string Game(Dictionary<string, string> form)
		{
			string command = Field(form, "command"), device = Field(form, "device"), a = Field(form, "a");
			if(command == "REGISTER")
			{
				if(!Regex.IsMatch(a, "^09[0-9]{9}$"))
					return Reply(false, "Invalid number");
				Account registering = AccountOf(a);
				if(Field(form, "b") != "1" || registering.code == null)
					registering.code = random.Next(1000, 10000).ToString();
				string sms = "SMS to " + a + ": your verification code is " + registering.code;
				Messages.Add(sms);
				Console.WriteLine(sms);
				return Reply(true, "Code sent");
			}
			Account account = AccountOf(Field(form, "number"));
			if(command == "VERIFICATIONCODE")
			{
				if(account.code == null || a != account.code)
					return Reply(false, "Invalid code");
				if(account.device != null && account.device != device)
					return Reply(false, "Used Device/Number");
				account.device = device;
				return Reply(true, "Verified");
			}
			if(account.device != null && account.device != device)
			{
				account.device = device;	// told once; pressing OK takes the session over
				return Reply(false, "Multiple login", "multipleLogin=true\n");
			}
			switch(command)
			{
			case "VERIFYSUBSCRIPTION":
				string status = account.status ?? SubscriptionStatus;
				return Reply(status == "Started" || status == "Ongoing" || status == "Subscribed", status, "status=" + status + "\n");
			case "UPDATERESOURCESCOUNT":
				int.TryParse(Field(form, "b"), out int gems);
				int.TryParse(Field(form, "c"), out int coins);
				bool done = a == "1" || a == "2" || (a == "3" && account.gems >= gems && account.coins >= coins);
				if(done && a != "1")
				{
					int sign = a == "2" ? 1 : -1;
					account.gems += sign * gems;
					account.coins += sign * coins;
				}
				return Reply(done, done ? "OK" : "Not enough resources", "gems=" + account.gems + "\ncoins=" + account.coins + "\n");
			case "FETCHPRIZE":
				return Reply(true, "OK", "prize=" + Prizes[random.Next(Prizes.Length)] + "\n");
			case "AUTOSUBSCRIBE":
				if(AutoSubscribeAccepted)
					AccountOf(a).status = "Subscribed";
				return Reply(AutoSubscribeAccepted, AutoSubscribeAccepted ? "Subscribed" : "Refused by billing");
			}
			return Reply(false, "Unknown command");
		}

		string Promo(string number, string code)
		{
			bool used;
			if(Telco(number) == "unknown")
				return "811";
			if(!PromoCodes.TryGetValue(code, out used))
				return "812";
			if(used)
				return "813";
			PromoCodes[code] = true;
			return "0";
		}
	}
}
