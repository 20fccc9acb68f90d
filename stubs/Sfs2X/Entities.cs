// Stand-in for the SmartFox 2X client library: the users, rooms, buddies, variables and data
// objects of a client, as the game's scripts read them. A client keeps one object per user id
// and per buddy name, and the server's messages keep them up to date (see SmartFox.cs).
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
	public class User
	{
		internal readonly Dictionary<string, UserVariable> Variables = new Dictionary<string, UserVariable>();

		internal User(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; }
		public string Name { get; }

		public UserVariable GetVariable(string name) => Variables.GetValueOrDefault(name);
	}

	public class SFSUser : User
	{
		internal SFSUser(int id, string name) : base(id, name) { }
	}

	public class Room
	{
		internal Room(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; }
		public string Name { get; }
		public int UserCount { get; internal set; }
		public List<User> UserList { get; } = new List<User>();
	}

	// Id is the user id of the buddy while that name is logged in, -1 otherwise.
	public class Buddy
	{
		internal readonly Dictionary<string, BuddyVariable> Variables = new Dictionary<string, BuddyVariable>();

		internal Buddy(string name)
		{
			Name = name;
			Id = -1;
		}

		public int Id { get; internal set; }
		public string Name { get; }
		public bool IsOnline { get; internal set; }

		public BuddyVariable GetVariable(string name) => Variables.GetValueOrDefault(name);
	}
}

namespace Sfs2X.Entities.Variables
{
	// A named value that keeps its type: string, int, double or bool.
	public abstract class Variable
	{
		internal readonly string Name;

		internal Variable(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public object Value { get; }

		public string GetStringValue() => (string)Value;
		public int GetIntValue() => (int)Value;
		public double GetDoubleValue() => (double)Value;
	}

	public abstract class UserVariable : Variable
	{
		internal UserVariable(string name, object value) : base(name, value) { }
	}

	public class SFSUserVariable : UserVariable
	{
		public SFSUserVariable(string name, object value) : base(name, value) { }
	}

	public abstract class BuddyVariable : Variable
	{
		internal BuddyVariable(string name, object value) : base(name, value) { }
	}

	public class SFSBuddyVariable : BuddyVariable
	{
		public SFSBuddyVariable(string name, object value) : base(name, value) { }
	}
}

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		string GetUtfString(string key);
	}

	// Its keys and values travel as a JSON object.
	public class SFSObject : ISFSObject
	{
		internal JsonObject Data = new JsonObject();

		public static SFSObject NewInstance() => new SFSObject();

		public void PutUtfString(string key, string value) => Data[key] = value;

		public bool ContainsKey(string key) => Data.ContainsKey(key);
		public string GetUtfString(string key) => (string)Data[key];
	}
}
