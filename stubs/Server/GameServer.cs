// Stands in for the game's server host: one TCP listener on this machine, each connection bound to the application its Connect frame names.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using App;
using ClientFramework.Network;
using Framework.Common;
using Framework.Photon;
using Framework.Photon.Data.Users;

namespace Server
{
	/// <summary>
	/// Serves the DB, lobby and battle applications under the appIds of AppSettings. One thread
	/// reads every connection and runs the battles, under a lock on the server (taken by whoever
	/// else changes the applications' data), so the applications need no locks of their own. A frame it cannot take (an
	/// unknown appId, refused auth data, a request before Connect, bad bytes) closes the connection.
	/// </summary>
	public class GameServer : IDisposable
	{
		private readonly Socket _listener;
		private readonly Dictionary<Socket, Connection> _connections = new Dictionary<Socket, Connection>();
		private readonly Dictionary<string, ServerApplication> _applications = new Dictionary<string, ServerApplication>();
		private readonly byte[] _buffer = new byte[8192];
		private Thread _thread;
		private volatile bool _stopped;

		/// <summary>
		/// The port listened on (a free one when 0 was asked for).
		/// </summary>
		public int port { get; private set; }

		public DBApplication db { get; private set; }

		public BattleApplication battle { get; private set; }

		public GameServer(int port)
		{
			Framework.Photon.ProtobufBindings.Bind();
			App.ProtobufBindings.Bind();
			Games.Tdp.ProtobufBindings.Bind();

			var settings = new AppSettings();
			this.db = new DBApplication();
			_applications.Add(settings.dbServerAppId, this.db);
			this.battle = new BattleApplication(this.db);
			_applications.Add(settings.lobbyServerAppId, new LobbyApplication(this.db, this.battle));
			_applications.Add(settings.battleServerAppId, this.battle);

			_listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_listener.Bind(new IPEndPoint(IPAddress.Loopback, port));
			_listener.Listen(16);
			this.port = ((IPEndPoint)_listener.LocalEndPoint).Port;
		}

		public void Start()
		{
			_thread = new Thread(Run) { IsBackground = true, Name = "GameServer" };
			_thread.Start();
		}

		private void Run()
		{
			while (!_stopped)
			{
				var readable = new List<Socket>(_connections.Keys) { _listener };
				// Battles tick every 0.1 s, so the wait is shorter than that.
				Socket.Select(readable, null, null, 20000);
				lock (this)
					Serve(readable);
			}
		}

		private void Serve(List<Socket> readable)
		{
			foreach (var socket in readable)
			{
				if (socket == _listener)
				{
					var accepted = _listener.Accept();
					_connections.Add(accepted, new Connection(accepted));
					continue;
				}

				var connection = _connections[socket];
				int count;
				try
				{
					count = socket.Receive(_buffer);
				}
				catch (SocketException)
				{
					count = 0;
				}
				if (count == 0)
				{
					Close(connection);
					continue;
				}

				connection.frameReader.Add(_buffer, count);
				try
				{
					Frame frame;
					while (_connections.ContainsKey(socket) && connection.frameReader.TryRead(out frame))
						OnFrame(connection, frame);
				}
				catch (Exception e) when (e is FormatException || e is ProtoBuf.ProtoException || e is SocketException)
				{
					Close(connection);
				}
			}
			this.battle.Update();
		}

		private void OnFrame(Connection connection, Frame frame)
		{
			if (frame.kind == FrameKind.Connect)
			{
				ServerApplication application;
				var appId = Encoding.UTF8.GetString(frame.body);
				if (connection.application != null || !_applications.TryGetValue(appId, out application))
				{
					Close(connection);
					return;
				}

				connection.application = application;
				application.connections.Add(connection);
				connection.appId = appId;
				var time = new byte[8];
				BinaryPrimitives.WriteInt64LittleEndian(time, DateTime.Now.Ticks);
				connection.Send(FrameKind.Connect, time);
			}
			else if (frame.kind == FrameKind.Authenticate && connection.application != null)
			{
				var authData = ProtobufUtils.DeserializeObject<UserAuthData>(frame.body);
				if (!connection.application.Authenticate(authData))
				{
					Close(connection);
					return;
				}

				connection.userId = authData.userId;
				connection.Send(FrameKind.Authenticate, new byte[0]);
			}
			else if (frame.kind == FrameKind.Request && connection.application != null)
			{
				var request = ProtobufUtils.DeserializeObject<ProtoOperationRequest>(frame.body);
				var response = connection.application.Handle(connection, request)
					?? new ProtoOperationResponse() { returnCode = ServerApplication.OperationInvalid };
				response.opCode = request.opCode;
				response.roomId = request.roomId;
				response.requestId = request.requestId;
				System.Console.WriteLine(connection.appId + " " + connection.userId + ": " + request.GetType().Name + " -> " + response.returnCode);
				connection.Send(FrameKind.Response, ProtobufUtils.SerializeObject(response));
			}
			else
			{
				Close(connection);
			}
		}

		private void Close(Connection connection)
		{
			_connections.Remove(connection.socket);
			connection.socket.Close();
			if (connection.application != null)
				connection.application.Close(connection);
		}

		public void Dispose()
		{
			_stopped = true;
			if (_thread != null)
				_thread.Join();
			foreach (var connection in new List<Connection>(_connections.Values))
				Close(connection);
			_listener.Close();
		}
	}

	/// <summary>
	/// A client's connection: the application it connected to and, once signed in, its user.
	/// </summary>
	public class Connection
	{
		public readonly Socket socket;
		public readonly FrameReader frameReader = new FrameReader();
		public ServerApplication application;
		public string appId;
		public string userId;

		public Connection(Socket socket)
		{
			this.socket = socket;
		}

		public void Send(FrameKind kind, byte[] body)
		{
			this.socket.Send(Frame.Write(kind, body));
		}
	}

	/// <summary>
	/// An application of the server: it takes the users the DB application signed in and knows
	/// their connections.
	/// </summary>
	public class ServerApplication
	{
		public const short OperationInvalid = -1;
		public const short NotSignedIn = -2;
		public const short NotAllowed = -3;

		protected readonly DBApplication _db;

		public readonly List<Connection> connections = new List<Connection>();

		public ServerApplication(DBApplication db)
		{
			_db = db;
		}

		/// <summary>
		/// Takes auth data of a user who signed in to the DB application.
		/// </summary>
		public virtual bool Authenticate(UserAuthData authData)
		{
			return authData != null && authData.userId != null && _db.HasUser(authData.userId);
		}

		/// <summary>
		/// The response to a request (its routing fields are filled in later), or null for an
		/// operation the application does not know.
		/// </summary>
		public virtual ProtoOperationResponse Handle(Connection connection, ProtoOperationRequest request)
		{
			return null;
		}

		public virtual void Close(Connection connection)
		{
			connections.Remove(connection);
		}

		/// <summary>
		/// Sends the event to the user's connections to this application.
		/// </summary>
		public void SendEvent(string userId, ProtoEvent e)
		{
			foreach (var connection in connections.Where(c => c.userId == userId))
				SendEvent(connection, e);
		}

		/// <summary>
		/// A connection that is gone is left to the reading loop.
		/// </summary>
		public void SendEvent(Connection connection, ProtoEvent e)
		{
			try
			{
				connection.Send(FrameKind.Event, ProtobufUtils.SerializeObject(e));
			}
			catch (SocketException)
			{
			}
		}
	}
}
