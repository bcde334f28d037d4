// Stand-in for the SmartFox server: in-process; accepts any login and hands each extension request to the handler registered under its command name.
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X.Server
{
	public class SfsServerStandIn
	{
		public static SfsServerStandIn Instance { get; set; } = new SfsServerStandIn();

		// A non-null result is sent back to the caller under the request's command name.
		public delegate ISFSObject ExtensionHandler(Session from, ISFSObject parameters);

		public class Session
		{
			internal SmartFox Client;
			public SfsServerStandIn Server { get; internal set; }
			public User User { get; internal set; }
			public string Zone { get; internal set; }
			public ISFSObject LoginParams { get; internal set; }
			public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
			public bool IsConnected { get { return Client != null; } }
			public void Send(string cmd, ISFSObject parameters) { Server.Send(cmd, parameters, this); }
			public void Disconnect() { if (Client != null) Client.Lost("kick"); }
		}

		readonly Dictionary<string, ExtensionHandler> handlers = new Dictionary<string, ExtensionHandler>();
		readonly List<Session> sessions = new List<Session>();
		readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
		int lastUserId;

		// Called on each login with the session (User already set) and the login parameters; returns the LOGIN event's "data".
		public Func<Session, ISFSObject, ISFSObject> LoginHandler;

		public IList<Session> Sessions { get { return sessions.AsReadOnly(); } }

		public void AddRequestHandler(string cmd, ExtensionHandler handler) { handlers[cmd] = handler; }
		public void RemoveRequestHandler(string cmd) { handlers.Remove(cmd); }

		public void Send(string cmd, ISFSObject parameters, Session to)
		{
			if (to == null || to.Client == null) return;
			to.Client.Dispatch(new SFSEvent(SFSEvent.EXTENSION_RESPONSE, new Dictionary<string, object> { { "cmd", cmd }, { "params", Wire(parameters) } }));
		}

		// Runs the action after that much game time, checked whenever a connected client processes its events.
		public void Schedule(float seconds, Action action) { timers.Add(new KeyValuePair<float, Action>(UnityEngine.Time.time + seconds, action)); }

		internal Session Open(SmartFox client)
		{
			var s = new Session { Client = client, Server = this };
			sessions.Add(s);
			return s;
		}

		internal void Close(Session s) { sessions.Remove(s); s.Client = null; }

		internal void Update()
		{
			var due = timers.FindAll(t => t.Key <= UnityEngine.Time.time);
			timers.RemoveAll(due.Contains);
			foreach (var t in due) Run(t.Value, "scheduled action");
		}

		internal void Handle(Session s, IRequest request)
		{
			var c = s.Client;
			if (request is LoginRequest)
			{
				var r = (LoginRequest)request;
				if (s.User != null) { c.Dispatch(new SFSEvent(SFSEvent.LOGIN_ERROR, new Dictionary<string, object> { { "errorMessage", "Already logged in" }, { "errorCode", (short)6 } })); return; }
				int id = ++lastUserId;
				s.User = new SFSUser(id, string.IsNullOrEmpty(r.UserName) ? "Guest#" + id : r.UserName);
				s.Zone = r.ZoneName ?? (c.Config != null ? c.Config.Zone : null);
				s.LoginParams = Wire(r.Parameters);
				ISFSObject data = null;
				if (LoginHandler != null) Run(() => data = LoginHandler(s, s.LoginParams), "login");
				c.MySelf = new SFSUser(id, s.User.Name, true);
				c.CurrentZone = s.Zone;
				c.Dispatch(new SFSEvent(SFSEvent.LOGIN, new Dictionary<string, object> { { "user", c.MySelf }, { "data", Wire(data) } }));
			}
			else if (request is LogoutRequest)
			{
				if (s.User == null) return;
				s.User = null;
				c.MySelf = null;
				c.Dispatch(new SFSEvent(SFSEvent.LOGOUT, new Dictionary<string, object> { { "zoneName", s.Zone } }));
			}
			else if (request is ExtensionRequest)
			{
				var r = (ExtensionRequest)request;
				ExtensionHandler h;
				if (s.User == null) UnityEngine.Debug.LogWarning("SFS server: '" + r.ExtCmd + "' before login, ignored");
				else if (!handlers.TryGetValue(r.ExtCmd, out h)) UnityEngine.Debug.LogWarning("SFS server: no handler for '" + r.ExtCmd + "'");
				else Run(() => { var reply = h(s, Wire(r.Parameters)); if (reply != null) Send(r.ExtCmd, reply, s); }, r.ExtCmd);
			}
		}

		// Objects cross the "wire" as bytes, so neither side shares the other's instances.
		static ISFSObject Wire(ISFSObject o) { return o == null ? new SFSObject() : SFSObject.NewFromBinaryData(o.ToBinary()); }

		static void Run(Action a, string what)
		{
			try { a(); }
			catch (Exception e) { UnityEngine.Debug.LogError("SFS server: " + what + " failed: " + e); }
		}
	}
}
