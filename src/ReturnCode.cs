/// <summary>
/// Matched against the response "errno". OK is 0 and every error is negative.
/// </summary>
public class ReturnCode
{
	public const int OK = 0;

	/// <summary>
	/// ApiSender also builds this code locally for offline mode, timeouts and transport errors,
	/// with no server reply involved.
	/// </summary>
	public const int ERR_NETWORK = -1;

	/// <summary>
	/// Grouped by thousands: -1000s database, -2000s account and user, -3000s shop, -6000s
	/// tournament.
	/// </summary>
	public const int ERR_DB = -1001;

	public const int ERR_ACCOUNT_NOT_FOUND = -2001;				// 계정이 존재하지 않음
	public const int ERR_ACCOUNT_BLOCKED = -2002;				// 계정 차단됨

	public const int ERR_USER_NAME_DUPLICATE = -2003;			// 유저 이름이 이미 존재함
	public const int ERR_USER_NOT_ENOUGH_GOLD = -2004;          // 골드가 부족함.
	public const int ERR_USER_NOT_ENOUGH_DIAMOND = -2005;       // 보석 부족함.
	public const int ERR_USER_NOT_FOUND = -2006;                // 유저가 존재하지 않음
	public const int ERR_USER_CREATURE_NOT_FOUND = -2007;       // 유저가 크리쳐가 없음
	public const int ERR_USER_CHEST_SLOT_DUPLICATE = -2008;     // 보물 상자가 이미 존재함
	public const int ERR_USER_CHEST_SLOT_FULL = -2009;          // 보물 상자 슬롯이 꽉찾음
	public const int ERR_USER_CHEST_NOT_FOUND = -2010;          // 보물 상자가 존재하지 않음
	public const int ERR_USER_CHEST_UNLOCKED_ALREADY = -2011;   // 보물 상자가 이미 열려 있음
	public const int ERR_USER_CHEST_STILL_UNLOCKED = -2012;     // 보물 상자가 아직 열림
	public const int ERR_INVALID_CHEST_ID = -2013;              // 유효하지 않은 보물 상자 ID
	public const int ERR_USER_NOT_ENOUGH_HEART = -2014;         // 하트 부족
	public const int ERR_USER_EQUIP_SLOT_FULL = -2015;          // 크리쳐 슬롯이 꽉참

	/// <summary>
	/// DoRecieve forwards a reply that has no "cmd" only when errno is nonzero, so these codes get
	/// through even without a command field.
	/// </summary>
	public const int ERR_USER_REWARD_ALREADY_CLAIMED = -2021;   // 이미 청구됨
	public const int ERR_USER_INVALID_STAGE_NUMBER = -2022;     // 유효하지 않은 스테이지
	public const int ERR_USER_PVE_NEXT_TIME_LEFT = -2023;       // 보상 수령까지 시간이 남음
	public const int ERR_USER_PVE_NOT_CLEARED = -2024;          // 스테이지 클리어가 되지 않음
	public const int ERR_USER_PVE_LOCKED_CREATURE_SELECTED = -2025;     // 잠긴 크리쳐를 선택함

	public const int ERR_USER_TROPHY_QUEST_NOT_COMPLETED = -2031;       // 업적 조건이 만족되지 않은 상태에서 업적 상자 열림
	public const int ERR_USER_QUEST_ALREADY_CLAIMED = -2032;            // 이미 청구됨
	public const int ERR_USER_INVALID_QUEST = -2033;                    // 유효하지 않은 퀘스트

	public const int ERR_SHOP_NOT_FOR_SALE = -3001;			        // 파는 아이템이 아님
	public const int ERR_SHOP_OUT_OF_STOCK = -3002;			        // 품절됨
	public const int ERR_SHOP_NOT_ENOUGH_CURRENCY = -3003;          // 재화가 부족
	public const int ERR_SHOP_INVALID_ITEM_TYPE = -3004;            // 상점 아이템 타입이 유효하지 않음
	public const int ERR_SHOP_NOT_RECEIPT_VERIFIED = -3005;         // 영수증 검증 통과 안함

	public const int ERR_WEEKLY_TOURNAMENT_REWARD_ALREADY = -6009;	// 이미 보상 수령
}
