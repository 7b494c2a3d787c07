public enum NETWORK_STATUS
{
	SUCCESS = 0,
	/// <summary>
	/// ERROR through ERROR_NO_LOGIN implicitly take 1 to 4, so inserting a member here shifts them.
	/// </summary>
	ERROR,
	ERROR_PARAM,
	ERROR_BAD_TOKEN,
	ERROR_NO_LOGIN,
	ERROR_DB_NO_RECORD = 10,
	ERROR_LESS_MEDAL = 12,			/**< 기사단 징표 부족 */
	ERROR_MAINTENANCE = 20,		        /**< 시스템 점검 입니다. */
	ERROR_CLIENT_VERSION = 30,		/**< 클라이언트 버전이 맞지 않습니다. */
	ERROR_PAYMENT_ALREADY_PURCHASED = 40,	/**< 이미 구매한 내역이 있습니다. */
	/// <summary>
	/// These two implicitly become 41 and 42, following the explicit 40.
	/// </summary>
	ERROR_PAYMENT_STORE_CONNECT_ERROR,	/**< SA에 연결 할 수 없습니다. */
	ERROR_PAYMENT_RECEIPT_NOT_FOUND,	/**< 영수증을 찾을 수 없습니다. 영수증은 받았으나 결과적으로 구매 실패 */
	NO_RESULT = 9000,
	BUSY = 9999,				/**< 통신 중. 제네릭 PerformanceAction에서 예약된 상태 */
	READY = 10000,				/**< 통신 하지 않은 상태 즉, READY */
}

public enum PaymentError
{
	NONE,
	CANNOT_PAYMENT,			/// 결제수단이 유효하지 못할 경우
	GET_LIST_FAILED,			/// 상품 리스트 가져오기 실패
	ALREADY_PURCHACED,		/// 이미 결제되어있는 상태
	STOREKIT_ERROR,			/// StoreKit 사용 실패
	CANCEL,					/// 사용자가 취소한 경우
	CONSUME_FAILED,			/// 결제된 정보에 대한 소진 실패
}
