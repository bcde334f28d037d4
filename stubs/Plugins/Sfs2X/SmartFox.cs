// Stand-in for the SmartFox client: connects only to the in-process server stand-in on this machine, sends requests, delivers events.
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Server;
using Sfs2X.Util;

namespace Sfs2X
{
	public class SmartFox
	{
		readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
		readonly List<BaseEvent> queue = new List<BaseEvent>();
		internal SfsServerStandIn.Session Session;

		public SmartFox(bool debug = false) { Debug = debug; ThreadSafeMode = true; }

		public bool Debug { get; set; }
		// true: events wait for ProcessEvents (call it each frame); false: listeners run at once.
		public bool ThreadSafeMode { get; set; }
		public ConfigData Config { get; private set; }
		public bool IsConnected { get { return Session != null; } }
		public User MySelf { get; internal set; }
		public string CurrentZone { get; internal set; }
		public string CurrentIp { get { return IsConnected ? Config.Host : null; } }
		public int CurrentPort { get { return IsConnected ? Config.Port : 0; } }

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			EventListenerDelegate d;
			listeners.TryGetValue(eventType, out d);
			listeners[eventType] = d + listener;
		}

		public void RemoveEventListener(string eventType, EventListenerDelegate listener)
		{
			EventListenerDelegate d;
			if (listeners.TryGetValue(eventType, out d)) listeners[eventType] = d - listener;
		}

		public void RemoveAllEventListeners() { listeners.Clear(); }

		public void Connect(string host, int port = 9933) { Connect(new ConfigData { Host = host, Port = port, Zone = Config != null ? Config.Zone : null }); }

		public void Connect(ConfigData cfg)
		{
			if (IsConnected) { UnityEngine.Debug.LogWarning("SmartFox: already connected"); return; }
			Config = cfg;
			bool here = IsThisMachine(cfg.Host);
			if (here) Session = SfsServerStandIn.Instance.Open(this);
			else UnityEngine.Debug.LogWarning("SmartFox: refusing to dial " + cfg.Host + ":" + cfg.Port + " (not this machine; set HRD_SERVER_HOST to allow a host)");
			Dispatch(new SFSEvent(SFSEvent.CONNECTION, new Dictionary<string, object> { { "success", here } }));
		}

		static bool IsThisMachine(string host)
		{
			var own = Environment.GetEnvironmentVariable("HRD_SERVER_HOST");
			return host == "localhost" || host == "127.0.0.1" || host == "::1" || (!string.IsNullOrEmpty(own) && host == own);
		}

		public void Disconnect() { Lost("manual"); }

		internal void Lost(string reason)
		{
			if (!IsConnected) return;
			Session.Server.Close(Session);
			Session = null;
			MySelf = null;
			Dispatch(new SFSEvent(SFSEvent.CONNECTION_LOST, new Dictionary<string, object> { { "reason", reason } }));
		}

		public void Send(IRequest request)
		{
			if (!IsConnected) { UnityEngine.Debug.LogWarning("SmartFox: not connected, dropped " + request.GetType().Name); return; }
			// Requests are handled at once, on the calling thread, by the in-process server, and
			// any reply arrives as a queued event. SmartFox's client instead writes the request to
			// its socket and gets the answer later from the network.
			Session.Server.Handle(Session, request);
		}

		public void ProcessEvents()
		{
			if (IsConnected) Session.Server.Update();
			var events = queue.ToArray();
			queue.Clear();
			foreach (var e in events) Fire(e);
		}

		internal void Dispatch(BaseEvent e)
		{
			e.Target = this;
			if (ThreadSafeMode) queue.Add(e); else Fire(e);
		}

		void Fire(BaseEvent e)
		{
			if (Debug) UnityEngine.Debug.Log("SmartFox event: " + e);
			EventListenerDelegate d;
			if (listeners.TryGetValue(e.Type, out d) && d != null) d(e);
		}
	}
}
