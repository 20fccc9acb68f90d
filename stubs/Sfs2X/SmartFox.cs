// Stand-in for the SmartFox 2X client library's SmartFox class and its user, room and buddy
// managers: a client of the game server stand-in (Sfs2X.Server.GameServer) over TCP, one line of
// JSON per message (see Sfs2X.Util.Wire). A background thread reads the server's messages into a
// queue; only ProcessEvents, on the caller's thread, applies them to the users, rooms and buddies
// and hands the events to the listeners.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Util;

namespace Sfs2X
{
	public class SmartFox
	{
		private readonly bool debug;
		private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
		private readonly ConcurrentQueue<JsonObject> inbox = new ConcurrentQueue<JsonObject>();
		private volatile TcpClient tcp;
		private volatile bool closing;
		private StreamWriter writer;
		private bool connected;

		// With debug on, every request sent and message received is logged to the DEBUG log listeners.
		public SmartFox(bool debug)
		{
			this.debug = debug;
		}

		public bool IsConnected => connected && tcp != null;
		public User MySelf { get; private set; }
		public Room LastJoinedRoom { get; private set; }
		public RoomManager RoomManager { get; private set; } = new RoomManager();
		public UserManager UserManager { get; private set; } = new UserManager();
		public BuddyManager BuddyManager { get; private set; } = new BuddyManager();

		// CONNECTION (success) follows when the server answers; where none does, success is false.
		public void Connect(string host, int port)
		{
			MySelf = null;
			LastJoinedRoom = null;
			RoomManager = new RoomManager();
			UserManager = new UserManager();
			BuddyManager = new BuddyManager();
			closing = false;
			// Only a plain TCP connection is tried, while the real client can fall back to an HTTP
			// tunnel when the socket connection fails.
			new Thread(() => Read(host, port)) { IsBackground = true }.Start();
		}

		// CONNECTION_LOST (reason "manual") follows.
		public void Disconnect()
		{
			var client = tcp;
			if (client == null) return;
			closing = true;
			tcp = null;
			client.Close();
		}

		public void Send(BaseRequest request)
		{
			if (tcp == null) return;
			// The buddy is listed at once, offline until the server's answer tells more.
			if (request is AddBuddyRequest) BuddyManager.Put((string)request.Message["name"]);
			string line = request.Message.ToJsonString();
			Log("sent " + line);
			try
			{
				writer.WriteLine(line);
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
		}

		public void AddEventListener(string type, EventListenerDelegate listener)
		{
			if (!listeners.TryGetValue(type, out var list)) listeners[type] = list = new List<EventListenerDelegate>();
			list.Add(listener);
		}

		public void AddLogListener(LogLevel level, EventListenerDelegate listener) => AddEventListener(Wire.Log + level, listener);

		// Drops the log listeners too.
		public void RemoveAllEventListeners() => listeners.Clear();

		public void ProcessEvents()
		{
			while (inbox.TryDequeue(out var message))
			{
				string type = (string)message["e"];
				var parameters = Apply(type, message);
				if (parameters == null || !listeners.TryGetValue(type, out var list)) continue;
				foreach (var listener in list.ToArray()) listener(new BaseEvent(parameters));
			}
		}

		private void Read(string host, int port)
		{
			var client = new TcpClient();
			try
			{
				client.Connect(host, port);
			}
			catch (SocketException e)
			{
				inbox.Enqueue(new JsonObject { ["e"] = SFSEvent.CONNECTION, ["success"] = false, ["errorMessage"] = e.Message });
				return;
			}
			writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
			tcp = client;
			bool answered = false;
			try
			{
				var reader = new StreamReader(client.GetStream());
				for (string line; (line = reader.ReadLine()) != null; )
				{
					answered = true;
					Log("received " + line);
					inbox.Enqueue(JsonNode.Parse(line).AsObject());
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
			if (tcp == client) tcp = null;
			client.Close();
			inbox.Enqueue(answered
				? new JsonObject { ["e"] = SFSEvent.CONNECTION_LOST, ["reason"] = closing ? "manual" : "unknown" }
				: new JsonObject { ["e"] = SFSEvent.CONNECTION, ["success"] = false, ["errorMessage"] = "No answer from a game server" });
		}

		private void Log(string text)
		{
			if (debug) inbox.Enqueue(new JsonObject { ["e"] = Wire.Log + LogLevel.DEBUG, ["message"] = text });
		}

		// Brings the users, rooms and buddies up to date; gives the event's params, or null for a
		// message that raises no event.
		private Dictionary<string, object> Apply(string type, JsonObject message)
		{
			var parameters = new Dictionary<string, object>();
			foreach (var (key, node) in message)
			{
				if (key == "e" || node is not JsonValue value) continue;
				parameters[key] = value.GetValueKind() switch
				{
					JsonValueKind.String => (string)value,
					JsonValueKind.Number => (int)value,
					_ => (object)(bool)value,
				};
			}
			var changed = message["changedVars"]?.AsArray().Select(name => (string)name).ToList();
			switch (type)
			{
				case SFSEvent.CONNECTION:
					connected = (bool)parameters["success"];
					break;
				case SFSEvent.LOGIN:
					parameters["user"] = MySelf = UserOf(message["user"]);
					break;
				// A change in a room's user count only updates UserCount and raises no event here,
				// while the real client raises USER_COUNT_CHANGE.
				case Wire.RoomList:
					foreach (var room in message["rooms"].AsArray()) RoomOf(room).UserCount = (int)room["count"];
					return null;
				case SFSEvent.ROOM_JOIN:
					var joined = RoomOf(message["room"]);
					joined.UserList.Clear();
					joined.UserList.AddRange(message["room"]["users"].AsArray().Select(UserOf));
					joined.UserCount = joined.UserList.Count;
					parameters["room"] = LastJoinedRoom = joined;
					break;
				// Another user entering a joined room only updates UserList and raises no event
				// here, while the real client raises USER_ENTER_ROOM.
				case Wire.UserEnterRoom:
					RoomManager.Rooms[(int)message["room"]].UserList.Add(UserOf(message["user"]));
					return null;
				case SFSEvent.USER_EXIT_ROOM:
					var left = RoomManager.Rooms[(int)message["room"]];
					var user = UserOf(message["user"]);
					left.UserList.Remove(user);
					if (user == MySelf && left == LastJoinedRoom) LastJoinedRoom = null;
					parameters["room"] = left;
					parameters["user"] = user;
					break;
				case SFSEvent.USER_VARIABLES_UPDATE:
					parameters["user"] = UserOf(message["user"]);
					parameters["changedVars"] = new ArrayList(changed);
					break;
				case SFSEvent.PUBLIC_MESSAGE:
				case SFSEvent.PRIVATE_MESSAGE:
					parameters["sender"] = UserOf(message["sender"]);
					break;
				case SFSEvent.OBJECT_MESSAGE:
					parameters["sender"] = UserOf(message["sender"]);
					parameters["message"] = new SFSObject { Data = message["message"].DeepClone().AsObject() };
					break;
				// The buddy list arriving, a buddy going online or offline, and buddies being
				// added or removed only update BuddyManager here. The real client raises
				// BUDDY_LIST_INIT, BUDDY_ONLINE_STATE_UPDATE, BUDDY_ADD and BUDDY_REMOVE for
				// these.
				case Wire.BuddyList:
					BuddyManager.BuddyList.Clear();
					foreach (var buddy in message["buddies"].AsArray()) BuddyOf(buddy, BuddyManager.Put((string)buddy["name"]));
					return null;
				case Wire.BuddyState:
					BuddyOf(message["buddy"], BuddyManager.Put((string)message["buddy"]["name"]));
					return null;
				case Wire.BuddyRemoved:
					BuddyManager.BuddyList.Remove(BuddyManager.GetBuddyByName((string)message["name"]));
					return null;
				case SFSBuddyEvent.BUDDY_VARIABLES_UPDATE:
					// The user's own buddy is not on its buddy list.
					string name = (string)message["buddy"]["name"];
					parameters["buddy"] = BuddyOf(message["buddy"], (bool)parameters["isItMe"] ? new Buddy(name) : BuddyManager.Put(name));
					parameters["changedVars"] = changed;
					break;
			}
			return parameters;
		}

		private User UserOf(JsonNode encoded)
		{
			int id = (int)encoded["id"];
			if (!UserManager.Users.TryGetValue(id, out var user)) UserManager.Users[id] = user = new SFSUser(id, (string)encoded["name"]);
			Wire.Decode(encoded["vars"], user.Variables, (name, value) => new SFSUserVariable(name, value));
			return user;
		}

		private Room RoomOf(JsonNode encoded)
		{
			int id = (int)encoded["id"];
			if (!RoomManager.Rooms.TryGetValue(id, out var room)) RoomManager.Rooms[id] = room = new Room(id, (string)encoded["name"]);
			return room;
		}

		private static Buddy BuddyOf(JsonNode encoded, Buddy buddy)
		{
			buddy.Id = (int)encoded["id"];
			buddy.IsOnline = (bool)encoded["online"];
			Wire.Decode(encoded["vars"], buddy.Variables, (name, value) => new SFSBuddyVariable(name, value));
			return buddy;
		}
	}

	public class RoomManager
	{
		internal readonly Dictionary<int, Room> Rooms = new Dictionary<int, Room>();

		public List<Room> GetRoomList() => Rooms.Values.ToList();
	}

	public class UserManager
	{
		internal readonly Dictionary<int, User> Users = new Dictionary<int, User>();

		public User GetUserById(int id) => Users.GetValueOrDefault(id);
	}

	public class BuddyManager
	{
		public List<Buddy> BuddyList { get; } = new List<Buddy>();

		public bool ContainsBuddy(string name) => GetBuddyByName(name) != null;
		public Buddy GetBuddyByName(string name) => BuddyList.Find(buddy => buddy.Name == name);

		internal Buddy Put(string name)
		{
			var buddy = GetBuddyByName(name);
			if (buddy == null) BuddyList.Add(buddy = new Buddy(name));
			return buddy;
		}
	}
}
