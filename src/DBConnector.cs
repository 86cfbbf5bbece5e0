using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Talks to the game server: each CallJSP is a form POST (command, number, device, a, b, c) to
/// serverURL; the reply is key=value lines (result, message, status, gems, coins, prize,
/// multipleLogin). Replies are handed over on the main thread: userData is filled and the receiver
/// gets "UpdateResult", or "fnReceiveErrorMessage" with errorCode set when no answer came.
/// </summary>
public class DBConnector : MonoBehaviour
{
	public static DBConnector Instance { get; private set; }

	public class UserData
	{
		public bool resultBool, countResources, updateResourceCount, isInMultipleLogin;
		public string resultString = "", MINSubsStatus = "", gemsCount = "0", coinsCount = "0", prizeInfo = "", errorCode = "";
	}

	public class DataBank
	{
		public UserData userData = new UserData();
	}

	// One call in flight: its request state plus what the reply answers.
	class Call : RequestState
	{
		public string command, action, reply;
	}

	public GameObject receiver;
	public string mobileNumber = "";
	public bool isInternetConnected = false;
	// The game server's address; set by whoever starts the game.
	public string serverURL;
	public DataBank dataBank = new DataBank();

	Queue<Call> finishedCalls = new Queue<Call>();

	void Awake()
	{
		if(Instance != null && Instance != this)
		{
			Destroy(this.gameObject);
		}
		else
		{
			Instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
	}

	// Unity calls it once; a return to the main menu calls it again: clears the last reply and
	// checks the server's port with one short TCP connect.
	public void Start()
	{
		dataBank = new DataBank();
		mobileNumber = PlayerPrefs.GetString("UserMobileNumber");
		isInternetConnected = false;
		try
		{
			Uri uri = new Uri(serverURL);
			using(TcpClient client = new TcpClient())
				isInternetConnected = client.ConnectAsync(uri.Host, uri.Port).Wait(1000) && client.Connected;
		}
		catch(Exception) {}
	}

	void Update()
	{
		while(true)
		{
			Call call;
			lock(finishedCalls)
			{
				if(finishedCalls.Count == 0)
					return;
				call = finishedCalls.Dequeue();
			}
			dataBank.userData = Parse(call);
			if(receiver != null)
				receiver.SendMessage(call.errorMessage == null ? "UpdateResult" : "fnReceiveErrorMessage");
		}
	}

	public void CallJSP(string command, string a, string b, string c)
	{
		if(command == "REGISTER")
		{
			mobileNumber = a;
			PlayerPrefs.SetString("UserMobileNumber", a);
		}
		Call call = new Call();
		call.command = command;
		call.action = a;
		try
		{
			byte[] form = Encoding.UTF8.GetBytes("command=" + command + "&number=" + Uri.EscapeDataString(mobileNumber)
				+ "&device=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier) + "&a=" + Uri.EscapeDataString(a)
				+ "&b=" + Uri.EscapeDataString(b) + "&c=" + Uri.EscapeDataString(c));
			call.webRequest = WebRequest.Create(serverURL);
			call.webRequest.Method = "POST";
			call.webRequest.ContentType = "application/x-www-form-urlencoded";
			using(Stream stream = call.webRequest.GetRequestStream())
				stream.Write(form, 0, form.Length);
			call.webRequest.BeginGetResponse(OnResponse, call);
		}
		catch(Exception e)
		{
			Fail(call, e);
		}
	}

	// Runs on a worker thread.
	void OnResponse(IAsyncResult result)
	{
		Call call = (Call)result.AsyncState;
		try
		{
			call.webResponse = call.webRequest.EndGetResponse(result);
			using(StreamReader reader = new StreamReader(call.webResponse.GetResponseStream()))
				call.reply = reader.ReadToEnd();
			lock(finishedCalls)
				finishedCalls.Enqueue(call);
		}
		catch(Exception e)
		{
			Fail(call, e);
		}
	}

	// The error code is the HTTP status when the server answered with an error, else what failed.
	void Fail(Call call, Exception e)
	{
		HttpWebResponse response = e is WebException ? ((WebException)e).Response as HttpWebResponse : null;
		call.errorMessage = response != null ? ((int)response.StatusCode).ToString() : e.GetBaseException().Message;
		lock(finishedCalls)
			finishedCalls.Enqueue(call);
	}

	UserData Parse(Call call)
	{
		UserData data = new UserData();
		if(call.errorMessage != null)
		{
			data.errorCode = call.errorMessage;
			return data;
		}
		Dictionary<string, string> reply = new Dictionary<string, string>();
		foreach(string line in call.reply.Split('\n'))
		{
			int equals = line.IndexOf('=');
			if(equals > 0)
				reply[line.Substring(0, equals)] = line.Substring(equals + 1).Trim();
		}
		data.resultBool = reply.GetValueOrDefault("result") == "true";
		data.resultString = reply.GetValueOrDefault("message", "");
		data.MINSubsStatus = reply.GetValueOrDefault("status", "");
		data.gemsCount = reply.GetValueOrDefault("gems", "0");
		data.coinsCount = reply.GetValueOrDefault("coins", "0");
		data.prizeInfo = reply.GetValueOrDefault("prize", "");
		data.isInMultipleLogin = reply.GetValueOrDefault("multipleLogin") == "true";
		data.countResources = call.command == "UPDATERESOURCESCOUNT" && call.action == "1" && data.resultBool;
		data.updateResourceCount = call.command == "UPDATERESOURCESCOUNT" && call.action != "1";
		return data;
	}
}
