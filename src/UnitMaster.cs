/*
 * Serializable master record for a unit, named m_unit by DataName, carrying the same field names
 * MonsterData reads from its master.
 */
using System;

[Serializable]
public class UnitMaster : MasterData
{
	public static string DataName { get { return "m_unit"; } }
	public int masterId { get; set; }
	public string masterName { get; set; }
	public string enMasterName { get; set; }
	public int paramId { get; set; }
	public int unitType { get; set; }
	public int maxLevel { get; set; }
	public string text { get; set; }
	public int ticket_price { get; set; }
	public string icon { get; set; }
	public int order { get; set; }
	
}
