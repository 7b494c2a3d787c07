/// <summary>
/// Master record pairing a main and sub stage with an unlocked unit id.
/// </summary>
public class UnLockMaster : MasterData
{
	public static string DataName { get { return "m_unlock"; } }
	public int stageMainId { get; set; }
	public int stageSubId { get; set; }
	public int unlockUnitId { get; set; }
}
