/**
 * バフデータクラス
 */
public class BuffData
{
    /// <summary>
    /// Copies id, priority and category out of the master so they can be read directly; restFrame
    /// starts at the given frame count.
    /// </summary>
    public BuffData(BuffMaster inBuffData, int inBuffFrame)
    {
        restFrame = inBuffFrame;
        buffData = inBuffData;
		buffId = buffData.masterId;
        priority = buffData.priority;
        category = buffData.category;
    }

	public int restFrame;
	public BuffMaster buffData;
	public int buffId;
	public int priority;
	public int category;		// バフの属性( 同じ属性のバフは重複しない )
	public int effectId = -1;

}
