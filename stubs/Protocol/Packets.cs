// Stand-in for the battle protocol library (packet classes of the TCP battle server). Wire format, both ways:
// one packet per line, a UTF-8 JSON object {"proto":N, <the packet's fields>} ending in '\n';
// GC_* numbers 1-6 (server to client), CS_* numbers 101-108 (client to server); stubs/Server/BattleServer.cs speaks it.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Fabric.Protocol { internal static class NamespaceMarker { } }
namespace Fabric.Battle.Protocols { internal static class NamespaceMarker { } }
namespace Fabric.Battle.Admin { internal static class NamespaceMarker { } }

public enum GCProtocol
{
	GC_HELLO_NOTI = 1,
	GC_CHECK_AUTH_RES,
	GC_SERVER_NOTICE_NOTI,
	GC_JOIN_GAME_RES,
	GC_USER_LIST_NOTI,
	GC_START_MAPLOAD_REQ,
}

public enum CSProtocol
{
	CS_CHECK_AUTH_REQ = 101,
	CS_JOIN_GAME_REQ,
	CS_FORCE_START_REQ,
	CS_PLAYER_SWAP,
	CS_PLAYER_CLICK,
	CS_SINGLE_BREAK,
	CS_PLAYER_WIN,
	CS_PLAYER_WIN_AI,
}

public class SCPacket
{
	public int proto;
	public SCPacket() { }
	public SCPacket(GCProtocol p) { proto = (int)p; }
}

public class GC_CheckAuthRes : SCPacket
{
	public int kReturnCode;
	public string szSvrMsg;
	public GC_CheckAuthRes() : base(GCProtocol.GC_CHECK_AUTH_RES) { }
}

public class GC_ServerNotice : SCPacket
{
	public string msg;
	public GC_ServerNotice() : base(GCProtocol.GC_SERVER_NOTICE_NOTI) { }
}

public class GC_JoinGameRes : SCPacket
{
	public GC_JoinGameRes() : base(GCProtocol.GC_JOIN_GAME_RES) { }
}

public class UserListInfo
{
	public string accountSN;
	public string userName;
}

public class GC_UserListNoti : SCPacket
{
	public List<UserListInfo> userList = new List<UserListInfo>();
	public GC_UserListNoti() : base(GCProtocol.GC_USER_LIST_NOTI) { }
}

/// <summary>A client to server packet; the ones with fields below.</summary>
public class CSPacket
{
	public int proto;
	public CSPacket(CSProtocol p) { proto = (int)p; }
}

public class CS_CheckAuthReq : CSPacket
{
	public string accountSN;
	public string userName;
	public long lastGameRoomIndex;
	public CS_CheckAuthReq() : base(CSProtocol.CS_CHECK_AUTH_REQ) { }
}

public class CS_JoinGameReq : CSPacket
{
	public int mapId;
	public CS_JoinGameReq() : base(CSProtocol.CS_JOIN_GAME_REQ) { }
}

/// <summary>A cell (swap with its direction, click, single break).</summary>
public class CS_CellReq : CSPacket
{
	public int i;
	public int j;
	public int dir;
	public CS_CellReq(CSProtocol p) : base(p) { }
}

/// <summary>Turns packets into lines and lines into packets.</summary>
public static class PacketWire
{
	static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

	public static string Write(object packet)
	{
		return JsonSerializer.Serialize(packet, packet.GetType(), _options);
	}

	public static SCPacket Read(string line)
	{
		Type type;
		switch ((GCProtocol)(int)JsonNode.Parse(line)["proto"])
		{
			case GCProtocol.GC_CHECK_AUTH_RES: type = typeof(GC_CheckAuthRes); break;
			case GCProtocol.GC_SERVER_NOTICE_NOTI: type = typeof(GC_ServerNotice); break;
			case GCProtocol.GC_JOIN_GAME_RES: type = typeof(GC_JoinGameRes); break;
			case GCProtocol.GC_USER_LIST_NOTI: type = typeof(GC_UserListNoti); break;
			default: type = typeof(SCPacket); break;
		}
		return (SCPacket)JsonSerializer.Deserialize(line, type, _options);
	}
}
