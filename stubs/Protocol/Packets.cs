// Stand-in for the battle protocol library (packet classes the TCP battle server sends); wire format is the NetworkManager's.
using System.Collections.Generic;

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
