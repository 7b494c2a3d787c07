/// <summary>
/// Master record for one wave; SetWaveMonster registers an enemy MonsterData in DataBase under
/// waveId modulo 100 (30201 gives 1), built from monsterId plus Param.ENEMY_CORRECTION, with waveId
/// as its unique id.
/// </summary>
public class WaveMaster : MasterData
{
	public static string DataName { get { return "m_wave"; } }
	public int stageMainId { get; set; }
	public int stageSubId { get; set; }
	public int waveId { get; set; }
	public int masterId { get; set; }
	public int startId { get; set; }
	public int waveFrame { get; set; }
	public int appearFrame { get; set; }
	public int appearNum { get; set; }
	public int monsterId { get; set; }
	public int level { get; set; }
	public int getCost { get; set; }
	public int getPoint { get; set; }
	public int dropItemRateA { get; set; }
	public int dropItemRateB { get; set; }
	public int dropItemRateC { get; set; }

	public void SetWaveMonster()
	{
		DataBase.AddEmemyData(waveId % 100, new MonsterData(Param.ENEMY_CORRECTION + monsterId, waveId));
	}
}
