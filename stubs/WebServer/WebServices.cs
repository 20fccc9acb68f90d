// Stand-in for the game's PHP web services (the uty_*.php scripts under /acon/): registration,
// sign-in sessions, profile, outfits, wardrobe, shop, friends and mail, held in memory by an HTTP
// server on 127.0.0.1. Each answer is built as its caller in src/ parses it: an XML document
// <?xml version="1.0"?><r><d .../></r> with one d per row, or a plain word. An unknown session,
// wrong credentials, a missing field or an unknown account or message get an HTTP error status.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace WebServer
{
    public class WebServices
    {
        /// <summary>Cash and points a new account starts with.</summary>
        public const int StartCash = 25, StartPoints = 300;

        static readonly string[] Blocked = { "admin", "moderator", "fuck", "shit", "bitch" };
        const string Slots = "abcdefghijklmno";

        readonly HttpListener listener = new HttpListener();
        volatile bool stopping;
        readonly string gameHost, zone;
        readonly int gamePort;
        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        readonly List<Message> messages = new List<Message>();

        /// <summary>The port listened on, the one chosen when 0 was given.</summary>
        public int Port { get; }

        /// <summary>The base URL to give the engine stand-in as GAME_WEB_URL.</summary>
        public string Url => "http://127.0.0.1:" + Port;

        /// <summary>
        /// Starts serving on 127.0.0.1 at the port (0 picks a free one). uty_GetSIP answers with
        /// the game server's host, port and zone.
        /// </summary>
        public WebServices(int port, string gameHost, int gamePort, string zone)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            this.gameHost = gameHost;
            this.gamePort = gamePort;
            this.zone = zone;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "WebServices" }.Start();
        }

        public void Stop()
        {
            stopping = true; // the listener fails the serving thread's wait before it reports that it stopped
            listener.Stop();
            listener.Close();
        }

        // Requests are answered one at a time on this thread, under the lock that PasswordMatches also takes.
        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (stopping)
                {
                    return;
                }
                try
                {
                    lock (accounts) Reply(context);
                }
                catch (Exception e) when (e is HttpListenerException || stopping)
                {
                    // The client went away, or the server stopped, before the answer was written.
                }
            }
        }

        void Reply(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                // Case matters: the session is "I" in the query and an id may be "i" in the body.
                var fields = new NameValueCollection(StringComparer.Ordinal);
                fields.Add(HttpUtility.ParseQueryString(context.Request.Url.Query));
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
                string path = context.Request.Url.AbsolutePath;
                if (!path.StartsWith("/acon/", StringComparison.Ordinal) || !path.EndsWith(".php", StringComparison.Ordinal))
                {
                    throw new Refused(404, "no such page");
                }
                body = Answer(path.Substring(6, path.Length - 10), fields);
            }
            catch (Refused refused)
            {
                status = refused.Status;
                body = refused.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            bool xml = body.StartsWith("<?xml", StringComparison.Ordinal);
            context.Response.ContentType = (xml ? "text/xml" : "text/plain") + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        string Answer(string service, NameValueCollection q)
        {
            switch (service)
            {
                case "uty_GetSIP":
                    Field(q, "l");
                    return Xml(Row("i", gameHost, "p", gamePort, "z", zone));
                case "uty_RegUN":
                    return Xml(Row("e", NameCode(Field(q, "u"))));
                case "uty_RegPD":
                    return Xml(Row("e", PasswordCode(Field(q, "u"), Field(q, "p"))));
                case "uty_RegE":
                    return Xml(Row("e", EmailCode(Field(q, "e"))));
                case "uty_RegX":
                    return Register(Number(q, "g"), Field(q, "u"), Field(q, "p"), Field(q, "e"), Field(q, "l"));
                case "uty_SignIn":
                    return SignIn(Field(q, "ul"), Field(q, "up"));
            }
            if (q["I"] == null || !sessions.TryGetValue(q["I"], out Account me))
            {
                throw new Refused(401, "unknown session");
            }
            switch (service)
            {
                case "uty_ProfileRead":
                    return Xml(Row("i", me.Id, "g", me.Gender, "c", me.Cash, "p", me.Points));
                case "uty_AvtrRead":
                    return Outfit(me);
                case "uty_AvtrReadE":
                    return Outfit(AccountById(Number(q, "i")));
                case "uty_AvtrReadWD":
                    return Xml(me.Wardrobe.Select(item => Row("i", item)).ToArray());
                case "uty_ShopCR":
                    return Xml(Clothes.Catalogue.Where(ware => ware.Gender == me.Gender)
                        .Select(ware => Row("c", ware.Cash, "p", ware.Points, "i", ware.Item)).ToArray());
                case "uty_AvtrSaveSkin":
                    int skin = Number(q, "s", 1, 4);
                    me.Description(Number(q, "i", 1, 4))[0] = skin.ToString(CultureInfo.InvariantCulture);
                    return "OK";
                case "uty_AvtrSaveDescr":
                    return SaveDescription(me, q);
                case "uty_BuyC":
                    return Buy(me, string.Join(".", "abcde".Select(field => Number(q, field.ToString()))));
                case "uty_FLRead":
                    return me.Friends.Count == 0
                        ? "e"
                        : Xml(me.Friends.Select(friend => Row("f", friend.Id, "n", friend.Name)).ToArray());
                case "uty_FAdd":
                    return AddFriend(me, Field(q, "n"));
                case "uty_FDel":
                    Account former = AccountById(Number(q, "i"));
                    if (!me.Friends.Remove(former))
                    {
                        throw new Refused(404, "not a friend");
                    }
                    former.Friends.Remove(me);
                    return "OK";
                case "uty_MSGSend":
                    Account to = AccountById(Number(q, "i"));
                    messages.Add(new Message
                    {
                        Id = messages.Count + 1, From = me, To = to, Subject = Field(q, "s"), Text = Field(q, "m"),
                        Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                    });
                    return "OK";
                case "uty_MSGRead":
                    return ReadMail(me, Number(q, "m", 1, 2) == 1);
                case "uty_MSGGet":
                    Message opened = MessageOf(me, Number(q, "m"));
                    if (opened.To == me)
                    {
                        opened.Read = true;
                    }
                    return opened.Text;
                case "uty_MSGDel":
                    Message deleted = MessageOf(me, Number(q, "m"));
                    deleted.GoneFromRecipient |= deleted.To == me;
                    deleted.GoneFromSender |= deleted.From == me;
                    return "OK";
                case "uty_MSGIsNew":
                    return messages.Any(message => message.To == me && !message.GoneFromRecipient && !message.Read) ? "y" : "n";
            }
            throw new Refused(404, "no such service");
        }

        // Registration codes, as SFSLogin.SanityCheckUsername, SanityCheckPassword and
        // SanityCheckEmail show them.
        int NameCode(string name)
        {
            if (!name.All(char.IsAsciiLetterOrDigit)) return 1;
            if (name.Length < 6 || name.Length > 20) return 2;
            if (!char.IsAsciiLetter(name[0])) return 5;
            if (Blocked.Any(word => name.Contains(word, StringComparison.OrdinalIgnoreCase))) return 4;
            if (AccountByName(name) != null) return 3;
            return 0;
        }

        static int PasswordCode(string name, string password)
        {
            if (password.Length < 8 || password.Length > 36) return 1;
            // Letters, digits and the printable ASCII punctuation.
            if (password.Any(c => c <= ' ' || c >= 127)) return 2;
            if (name.Length > 0 && password.Contains(name, StringComparison.OrdinalIgnoreCase)) return 3;
            return 0;
        }

        int EmailCode(string email)
        {
            if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$")) return 1;
            if (accounts.Any(account => account.Email.Equals(email, StringComparison.OrdinalIgnoreCase))) return 2;
            return 0;
        }

        string Register(int gender, string name, string password, string email, string language)
        {
            int nameCode = NameCode(name), passwordCode = PasswordCode(name, password), emailCode = EmailCode(email);
            bool made = nameCode == 0 && passwordCode == 0 && emailCode == 0 && (gender == 1 || gender == 2);
            if (made)
            {
                var account = new Account
                {
                    Id = accounts.Count + 1, Name = name, Password = password, Email = email, Language = language,
                    Gender = gender, Cash = StartCash, Points = StartPoints,
                };
                // The wardrobe holds the default outfit's items, not its "none" (item 0) slots.
                account.Wardrobe.AddRange(Clothes.DefaultOutfit(gender).Where(item => item.Split('.')[2] != "0"));
                accounts.Add(account);
            }
            return Xml(Row("u", nameCode, "p", passwordCode, "e", emailCode, "x", made ? 1 : 0));
        }

        string SignIn(string name, string password)
        {
            Account account = AccountByName(name);
            if (account == null || account.Password != password)
            {
                throw new Refused(401, "wrong login or password");
            }
            string session = RandomNumberGenerator.GetString("abcdefghijklmnopqrstuvwxyz0123456789", 26);
            sessions[session] = account;
            return session;
        }

        // Description 1 is the one the game wears; a and b to o in SFSLogin.GetAvatarOutfits' order.
        static string Outfit(Account account)
        {
            string[] outfit = account.Description(1);
            return Xml(Row(Slots.SelectMany((slot, n) => new object[] { slot, outfit[n] }).ToArray()));
        }

        static string SaveDescription(Account me, NameValueCollection q)
        {
            int id = Number(q, "id", 1, 4);
            string[] items = Slots.Substring(1).Select(slot => Field(q, slot.ToString())).ToArray();
            if (!items.All(item => item.Split('.') is { Length: 5 } parts && parts.All(part => int.TryParse(part, out _))))
            {
                throw new Refused(400, "an item is not main.sub.item.colour.style");
            }
            items.CopyTo(me.Description(id), 1);
            return "OK";
        }

        // s=2: not in the shop for this gender, s=3: owned already, s=4: not enough cash or points.
        static string Buy(Account me, string item)
        {
            CatalogueItem ware = Clothes.Catalogue.FirstOrDefault(known => known.Gender == me.Gender && known.Item == item);
            if (ware == null) return "s=2";
            if (me.Wardrobe.Contains(item)) return "s=3";
            if (me.Cash < ware.Cash || me.Points < ware.Points) return "s=4";
            me.Cash -= ware.Cash;
            me.Points -= ware.Points;
            me.Wardrobe.Add(item);
            return "OK";
        }

        string AddFriend(Account me, string name)
        {
            Account friend = AccountByName(name);
            if (friend == null || friend == me)
            {
                throw new Refused(404, "no such player");
            }
            if (!me.Friends.Contains(friend))
            {
                me.Friends.Add(friend);
                friend.Friends.Add(me);
            }
            return "OK";
        }

        // Newest first; s and n name the other account: the sender in the inbox, the recipient in
        // the sent folder. r is 1 while the recipient has not opened it.
        string ReadMail(Account me, bool inbox)
        {
            string[] rows = messages
                .Where(message => inbox ? message.To == me && !message.GoneFromRecipient : message.From == me && !message.GoneFromSender)
                .Reverse()
                .Select(message =>
                {
                    Account other = inbox ? message.From : message.To;
                    return Row("m", message.Id, "s", other.Id, "n", other.Name, "t", message.Subject, "d", message.Date,
                        "r", message.Read ? 0 : 1);
                })
                .ToArray();
            return rows.Length == 0 ? "e" : Xml(rows);
        }

        Message MessageOf(Account me, int id)
        {
            return messages.Find(message => message.Id == id
                && ((message.To == me && !message.GoneFromRecipient) || (message.From == me && !message.GoneFromSender)))
                ?? throw new Refused(404, "no such message");
        }

        /// <summary>Whether an account of that name has that password (the game server stand-in checks logins with it).</summary>
        public bool PasswordMatches(string name, string password)
        {
            lock (accounts) return AccountByName(name)?.Password == password;
        }

        Account AccountByName(string name) => accounts.Find(account => account.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        Account AccountById(int id)
        {
            return accounts.Find(account => account.Id == id) ?? throw new Refused(404, "no such account");
        }

        static string Field(NameValueCollection q, string name)
        {
            return q[name] ?? throw new Refused(400, "missing field " + name);
        }

        static int Number(NameValueCollection q, string name, int min = int.MinValue, int max = int.MaxValue)
        {
            if (!int.TryParse(Field(q, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
                || value < min || value > max)
            {
                throw new Refused(400, "bad field " + name);
            }
            return value;
        }

        static string Xml(params string[] rows) => "<?xml version=\"1.0\"?><r>" + string.Concat(rows) + "</r>";

        static string Row(params object[] pairs)
        {
            var row = new StringBuilder("<d");
            for (int i = 0; i < pairs.Length; i += 2)
            {
                string value = Convert.ToString(pairs[i + 1], CultureInfo.InvariantCulture);
                row.Append(' ').Append(pairs[i]).Append("=\"").Append(SecurityElement.Escape(value)).Append('"');
            }
            return row.Append("/>").ToString();
        }

        class Refused : Exception
        {
            public readonly int Status;

            public Refused(int status, string message) : base(message)
            {
                Status = status;
            }
        }

        class Account
        {
            public int Id, Gender, Cash, Points;
            public string Name, Password, Email, Language;
            public readonly List<string> Wardrobe = new List<string>();
            public readonly List<Account> Friends = new List<Account>();
            readonly Dictionary<int, string[]> descriptions = new Dictionary<int, string[]>();

            /// <summary>Skin then slots b to o; a description not yet saved is the default, skin 1.</summary>
            public string[] Description(int id)
            {
                if (!descriptions.TryGetValue(id, out string[] outfit))
                {
                    outfit = new[] { "1" }.Concat(Clothes.DefaultOutfit(Gender)).ToArray();
                    descriptions[id] = outfit;
                }
                return outfit;
            }
        }

        class Message
        {
            public int Id;
            public Account From, To;
            public string Subject, Text, Date;
            public bool Read, GoneFromRecipient, GoneFromSender;
        }
    }
}
