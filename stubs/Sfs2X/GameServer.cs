// Stand-in for the SmartFox 2X game server: one zone of fixed rooms, 30 users each, on a TCP port
// of 127.0.0.1, speaking the client stand-in's line protocol (see Sfs2X.Util.Wire). It keeps the
// logged-in users, their rooms and user variables and, for as long as it runs, each user name's
// buddy list and buddy variables. Every message it sends answers a request that reached it, or a
// connection that opened or closed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Util;

namespace Sfs2X.Server
{
	public class GameServer
	{
		/// <summary>
		/// Every room takes at most 30 users here, while rooms on the real SmartFox 2X server take
		/// their capacity from each room's own settings.
		/// </summary>
		private const int RoomCapacity = 30;

		private readonly TcpListener listener;
		private readonly List<Session> sessions = new List<Session>();
		private readonly List<ServerRoom> rooms = new List<ServerRoom>();
		/// <summary>
		/// Buddy lists and buddy variables live only in this process's memory, while the real
		/// server keeps buddy lists in its buddy storage.
		/// </summary>
		private readonly Dictionary<string, List<string>> buddyLists = new Dictionary<string, List<string>>();
		private readonly Dictionary<string, JsonObject> buddyVariables = new Dictionary<string, JsonObject>();
		private int lastUserId;
		private bool stopped;

		// Listens at once; port 0 takes a free port, which Port then gives.
		public GameServer(int port, string zone, IEnumerable<string> roomNames)
		{
			Zone = zone;
			foreach (string name in roomNames) rooms.Add(new ServerRoom { Id = rooms.Count + 1, Name = name });
			// The server listens only on the loopback address, so only connections from this
			// machine reach it, while the real server listens on the addresses in its
			// configuration.
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public int Port { get; }
		public string Zone { get; }

		// Whether a user name and password match an account; when set, a login that does not match is refused.
		public Func<string, string, bool> PasswordCheck { get; set; }

		// Closes every connection; each client then raises CONNECTION_LOST.
		public void Stop()
		{
			listener.Stop();
			lock (sessions)
			{
				stopped = true;
				foreach (var session in sessions) session.Tcp.Close();
			}
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					var session = new Session { Tcp = listener.AcceptTcpClient() };
					session.Writer = new StreamWriter(session.Tcp.GetStream()) { AutoFlush = true };
					lock (sessions)
					{
						if (stopped) session.Tcp.Close();
						sessions.Add(session);
						Send(session, new JsonObject { ["e"] = SFSEvent.CONNECTION, ["success"] = true });
					}
					new Thread(() => Serve(session)) { IsBackground = true }.Start();
				}
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
		}

		private void Serve(Session session)
		{
			try
			{
				var reader = new StreamReader(session.Tcp.GetStream());
				for (string line; (line = reader.ReadLine()) != null; )
				{
					lock (sessions) Handle(session, JsonNode.Parse(line).AsObject());
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
			lock (sessions) Drop(session);
		}

		// A user whose connection closes leaves its rooms, and its buddies see it go offline.
		private void Drop(Session session)
		{
			sessions.Remove(session);
			session.Tcp.Close();
			if (session.Name == null) return;
			foreach (var room in RoomsOf(session).ToList()) Leave(session, room);
			SendRoomList();
			SendBuddyState(session.Name);
		}

		private void Handle(Session session, JsonObject request)
		{
			string type = (string)request["r"];
			if (session.Name == null && type != "login") return;
			string name = (string)request["name"];
			// A request of any other type is dropped with no reply. Extension requests end up
			// here, while the real server passes them to the zone's or room's server-side
			// extension.
			switch (type)
			{
				case "login":
					Login(session, name, (string)request["password"], (string)request["zone"]);
					break;
				case "join":
					Join(session, name, (int)request["leave"]);
					break;
				case "leave":
					if (session.Last == null) break;
					Leave(session, session.Last);
					SendRoomList();
					break;
				case "setUserVariables":
					var changed = Merge(session.Variables, request["vars"]);
					var update = new JsonObject { ["e"] = SFSEvent.USER_VARIABLES_UPDATE, ["user"] = UserJson(session), ["changedVars"] = changed };
					foreach (var other in RoomsOf(session).SelectMany(room => room.Users).Append(session).Distinct()) Send(other, update);
					break;
				case "publicMessage":
					if (session.Last == null) break;
					var chat = new JsonObject { ["e"] = SFSEvent.PUBLIC_MESSAGE, ["sender"] = UserJson(session), ["message"] = (string)request["message"] };
					foreach (var other in session.Last.Users) Send(other, chat);
					break;
				case "objectMessage":
					if (session.Last == null) break;
					var data = new JsonObject { ["e"] = SFSEvent.OBJECT_MESSAGE, ["sender"] = UserJson(session), ["message"] = request["message"].DeepClone() };
					foreach (var other in session.Last.Users.Where(other => other != session)) Send(other, data);
					break;
				case "privateMessage":
					var to = sessions.Find(other => other.Name != null && other.Id == (int)request["to"]);
					if (to == null) break;
					var message = new JsonObject { ["e"] = SFSEvent.PRIVATE_MESSAGE, ["sender"] = UserJson(session), ["message"] = (string)request["message"] };
					Send(to, message);
					if (to != session) Send(session, message);
					break;
				case "initBuddyList":
					var buddies = BuddiesOf(session.Name).Select(BuddyJson).ToArray();
					Send(session, new JsonObject { ["e"] = Wire.BuddyList, ["buddies"] = new JsonArray(buddies) });
					break;
				case "addBuddy":
					if (name == session.Name || BuddiesOf(session.Name).Contains(name))
					{
						SendBuddyError(session, name + " can't be added to the buddy list");
						break;
					}
					BuddiesOf(session.Name).Add(name);
					Send(session, new JsonObject { ["e"] = Wire.BuddyState, ["buddy"] = BuddyJson(name) });
					break;
				case "removeBuddy":
					if (BuddiesOf(session.Name).Remove(name)) Send(session, new JsonObject { ["e"] = Wire.BuddyRemoved, ["name"] = name });
					else SendBuddyError(session, name + " is not on the buddy list");
					break;
				case "setBuddyVariables":
					if (!buddyVariables.TryGetValue(session.Name, out var own)) buddyVariables[session.Name] = own = new JsonObject();
					var names = Merge(own, request["vars"]);
					foreach (var watcher in Watchers(session.Name)) Send(watcher, BuddyUpdate(session.Name, false, names));
					Send(session, BuddyUpdate(session.Name, true, names));
					break;
			}
			// "extension" (the scripts' keep-alive ping) needs no answer.
		}

		private void Login(Session session, string name, string password, string zone)
		{
			// While PasswordCheck is null, any name that is not already logged in gets in with any
			// password, while the real server's answer depends on how the zone is set up.
			var (code, error) = zone != Zone ? (1, "The zone " + zone + " does not exist")
				: PasswordCheck != null && !PasswordCheck(name, password) ? (3, "Wrong user name or password")
				: sessions.Any(other => other.Name == name) ? (2, name + " is already logged in") : (0, null);
			if (error != null)
			{
				Send(session, new JsonObject { ["e"] = SFSEvent.LOGIN_ERROR, ["errorMessage"] = error, ["errorCode"] = code });
				return;
			}
			session.Id = ++lastUserId;
			session.Name = name;
			Send(session, new JsonObject { ["e"] = SFSEvent.LOGIN, ["user"] = UserJson(session) });
			SendRoomList();
			SendBuddyState(name);
		}

		private void Join(Session session, string name, int leaveId)
		{
			var room = rooms.Find(r => r.Name == name);
			string error = room == null ? "The room " + name + " does not exist"
				: room.Users.Contains(session) ? "Already in the room " + name
				: room.Users.Count >= RoomCapacity ? "The room " + name + " is full" : null;
			if (error != null)
			{
				Send(session, new JsonObject { ["e"] = SFSEvent.ROOM_JOIN_ERROR, ["errorMessage"] = error });
				return;
			}
			var left = leaveId < 0 ? session.Last : rooms.Find(r => r.Id == leaveId);
			if (left != null && left.Users.Contains(session)) Leave(session, left);
			var enter = new JsonObject { ["e"] = Wire.UserEnterRoom, ["room"] = room.Id, ["user"] = UserJson(session) };
			foreach (var other in room.Users) Send(other, enter);
			room.Users.Add(session);
			session.Last = room;
			var users = new JsonArray(room.Users.Select(UserJson).ToArray());
			Send(session, new JsonObject { ["e"] = SFSEvent.ROOM_JOIN, ["room"] = new JsonObject { ["id"] = room.Id, ["name"] = room.Name, ["users"] = users } });
			SendRoomList();
		}

		// Everyone in the room hears of it, the leaver included.
		private void Leave(Session session, ServerRoom room)
		{
			var exit = new JsonObject { ["e"] = SFSEvent.USER_EXIT_ROOM, ["room"] = room.Id, ["user"] = UserJson(session) };
			foreach (var other in room.Users) Send(other, exit);
			room.Users.Remove(session);
			if (session.Last == room) session.Last = null;
		}

		private void SendRoomList()
		{
			var list = rooms.Select(room => new JsonObject { ["id"] = room.Id, ["name"] = room.Name, ["count"] = room.Users.Count }).ToArray();
			var message = new JsonObject { ["e"] = Wire.RoomList, ["rooms"] = new JsonArray(list) };
			foreach (var other in sessions.Where(other => other.Name != null)) Send(other, message);
		}

		// Tells those who have the name as a buddy whether it is online now.
		private void SendBuddyState(string name)
		{
			foreach (var watcher in Watchers(name)) Send(watcher, new JsonObject { ["e"] = Wire.BuddyState, ["buddy"] = BuddyJson(name) });
		}

		private void SendBuddyError(Session session, string error)
		{
			Send(session, new JsonObject { ["e"] = SFSBuddyEvent.BUDDY_ERROR, ["errorMessage"] = error });
		}

		private JsonObject BuddyUpdate(string name, bool isItMe, JsonArray names)
		{
			return new JsonObject { ["e"] = SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, ["buddy"] = BuddyJson(name), ["isItMe"] = isItMe, ["changedVars"] = names.DeepClone() };
		}

		private JsonObject BuddyJson(string name)
		{
			var online = sessions.Find(session => session.Name == name);
			var variables = buddyVariables.GetValueOrDefault(name) ?? new JsonObject();
			return new JsonObject { ["name"] = name, ["id"] = online?.Id ?? -1, ["online"] = online != null, ["vars"] = variables.DeepClone() };
		}

		private static JsonObject UserJson(Session session)
		{
			return new JsonObject { ["id"] = session.Id, ["name"] = session.Name, ["vars"] = session.Variables.DeepClone() };
		}

		private List<string> BuddiesOf(string name)
		{
			if (!buddyLists.TryGetValue(name, out var list)) buddyLists[name] = list = new List<string>();
			return list;
		}

		private IEnumerable<Session> Watchers(string name)
		{
			return sessions.Where(other => other.Name != null && BuddiesOf(other.Name).Contains(name));
		}

		private IEnumerable<ServerRoom> RoomsOf(Session session) => rooms.Where(room => room.Users.Contains(session));

		// Stores the variables as they came and gives their names.
		private static JsonArray Merge(JsonObject into, JsonNode variables)
		{
			var names = new JsonArray();
			foreach (var (name, value) in variables.AsObject())
			{
				into[name] = value.DeepClone();
				names.Add(name);
			}
			return names;
		}

		private static void Send(Session session, JsonObject message)
		{
			try
			{
				session.Writer.WriteLine(message.ToJsonString());
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				session.Tcp.Close();
			}
		}

		private class Session
		{
			public TcpClient Tcp;
			public StreamWriter Writer;
			public int Id;
			public string Name;
			public JsonObject Variables = new JsonObject();
			public ServerRoom Last;
		}

		private class ServerRoom
		{
			public int Id;
			public string Name;
			public List<Session> Users = new List<Session>();
		}
	}
}
