// Stand-in for the SmartFox 2X client library: the requests the game's scripts send. Each one is
// a message of the line protocol (see Sfs2X.Util.Wire) that the game server stand-in answers.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Util;

namespace Sfs2X.Requests
{
	public abstract class BaseRequest
	{
		internal readonly JsonObject Message;

		internal BaseRequest(string request, JsonObject body = null)
		{
			Message = body ?? new JsonObject();
			Message["r"] = request;
		}
	}

	public class LoginRequest : BaseRequest
	{
		public LoginRequest(string userName, string password, string zoneName)
			: base("login", new JsonObject { ["name"] = userName, ["password"] = password, ["zone"] = zoneName }) { }
	}

	// The rooms have no password. A roomIdToLeave of -1 leaves the last joined room.
	public class JoinRoomRequest : BaseRequest
	{
		public JoinRoomRequest(string roomName, string password = "", int roomIdToLeave = -1)
			: base("join", new JsonObject { ["name"] = roomName, ["leave"] = roomIdToLeave }) { }
	}

	// Leaves the last joined room.
	public class LeaveRoomRequest : BaseRequest
	{
		public LeaveRoomRequest() : base("leave") { }
	}

	public class SetUserVariablesRequest : BaseRequest
	{
		public SetUserVariablesRequest(List<UserVariable> userVariables)
			: base("setUserVariables", new JsonObject { ["vars"] = Wire.Encode(userVariables) }) { }
	}

	// Goes to everyone in the last joined room.
	public class PublicMessageRequest : BaseRequest
	{
		public PublicMessageRequest(string message) : base("publicMessage", new JsonObject { ["message"] = message }) { }
	}

	public class PrivateMessageRequest : BaseRequest
	{
		public PrivateMessageRequest(string message, int recipientId)
			: base("privateMessage", new JsonObject { ["message"] = message, ["to"] = recipientId }) { }
	}

	// Goes to the others in the last joined room.
	public class ObjectMessageRequest : BaseRequest
	{
		public ObjectMessageRequest(SFSObject obj) : base("objectMessage", new JsonObject { ["message"] = obj.Data.DeepClone() }) { }
	}

	public class ExtensionRequest : BaseRequest
	{
		public ExtensionRequest(string command, SFSObject parameters)
			: base("extension", new JsonObject { ["cmd"] = command, ["params"] = parameters.Data.DeepClone() }) { }
	}
}

namespace Sfs2X.Requests.Buddylist
{
	public class InitBuddyListRequest : BaseRequest
	{
		public InitBuddyListRequest() : base("initBuddyList") { }
	}

	public class AddBuddyRequest : BaseRequest
	{
		public AddBuddyRequest(string buddyName) : base("addBuddy", new JsonObject { ["name"] = buddyName }) { }
	}

	public class RemoveBuddyRequest : BaseRequest
	{
		public RemoveBuddyRequest(string buddyName) : base("removeBuddy", new JsonObject { ["name"] = buddyName }) { }
	}

	public class SetBuddyVariablesRequest : BaseRequest
	{
		public SetBuddyVariablesRequest(List<BuddyVariable> buddyVariables)
			: base("setBuddyVariables", new JsonObject { ["vars"] = Wire.Encode(buddyVariables) }) { }
	}
}
