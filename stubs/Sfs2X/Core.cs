// Stand-in for the SmartFox 2X client library: the events a client hands to its listeners,
// the names of those the game's scripts listen for, and the log level they register with.
using System.Collections.Generic;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public Dictionary<string, object> Params { get; }

		internal BaseEvent(Dictionary<string, object> parameters)
		{
			Params = parameters;
		}
	}

	// The names double as the message names of the line protocol (see Sfs2X.Util.Wire).
	public static class SFSEvent
	{
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		public const string ROOM_JOIN = "roomJoin";
		public const string ROOM_JOIN_ERROR = "roomJoinError";
		public const string USER_EXIT_ROOM = "userExitRoom";
		public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
		public const string PUBLIC_MESSAGE = "publicMessage";
		public const string PRIVATE_MESSAGE = "privateMessage";
		public const string OBJECT_MESSAGE = "objectMessage";
	}

	public static class SFSBuddyEvent
	{
		public const string BUDDY_VARIABLES_UPDATE = "buddyVariablesUpdate";
		public const string BUDDY_ERROR = "buddyError";
	}
}

namespace Sfs2X.Logging
{
	public enum LogLevel { DEBUG }
}
