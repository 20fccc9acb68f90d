// Part of the SmartFox 2X client and game server stand-ins (no part of the real library): the
// protocol they share. Each message is one line of JSON; "r" names a request sent to the server,
// "e" a message sent back, mostly under the name of the event it raises (Sfs2X.Core.SFSEvent).
// A variable travels as [type, value], so a string, int, double or bool arrives as the same type.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Util
{
	internal static class Wire
	{
		// Messages that change the client's state without raising an event of their own.
		internal const string RoomList = "roomList";
		internal const string UserEnterRoom = "userEnterRoom";
		internal const string BuddyList = "buddyList";
		internal const string BuddyState = "buddy";
		internal const string BuddyRemoved = "buddyRemove";
		internal const string Log = "log";

		internal static JsonObject Encode<T>(IEnumerable<T> variables) where T : Variable
		{
			var encoded = new JsonObject();
			foreach (var variable in variables)
			{
				encoded[variable.Name] = variable.Value switch
				{
					int i => new JsonArray("i", i),
					double d => new JsonArray("d", d),
					bool b => new JsonArray("b", b),
					_ => new JsonArray("s", (string)variable.Value),
				};
			}
			return encoded;
		}

		internal static void Decode<T>(JsonNode encoded, Dictionary<string, T> into, Func<string, object, T> make)
		{
			foreach (var (name, pair) in encoded.AsObject())
			{
				into[name] = make(name, (string)pair[0] switch
				{
					"i" => (int)pair[1],
					"d" => (double)pair[1],
					"b" => (bool)pair[1],
					_ => (object)(string)pair[1],
				});
			}
		}
	}
}
