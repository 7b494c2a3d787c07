/*
 * Splits a rectangular area into a fixed 5 by 5 grid of boxes and files units by box, so position
 * lookups read one box's list. setBoxes records each unit's own box and every box its square range
 * touches, in dictionaries kept in both directions so removeBoxes can undo them without scanning
 * the grid. A separate extra-range table is filled by setExtraRange and emptied in one pass.
 * initBoxes must run first, which the constructor does, because it creates every box key the other
 * methods index directly.
 */
using UnityEngine;
using System.Collections.Generic;


public class BoxCellManager
{
    // ユニットIDをキーにユニットがいるボックスのIDを返す
    private Dictionary<int, Vector2> _unitBoxIds {get; set;}
    // ユニットIDをキーにユニットの範囲内にいるボックスのIDを返す
    private Dictionary<int, Vector2[]> _unitRangeBoxIds {get; set;}
    // ユニットがいるボックスのIDをキーにボックス内にいるユニットのIDを返す
    private Dictionary<Vector2, List<int>> _boxUnitIds {get; set;}
    // ユニットの範囲内にいるボクのIDをキーに範囲内にいるユニットのIDを返す
    private Dictionary<Vector2, List<int>> _boxUnitRangeIds {get; set;}

    // 追加で設定された範囲内を返す
    private Dictionary<Vector2, List<int>> _extraRangeIds {get; set;}

	private float _startX;
    private float _startY;
    private float _separateX;
    private float _separateY;

    // ボックスの分割数
    private int _separateNum = 5;

    public BoxCellManager(Vector2 inStartPos, Vector2 inBlockSize, Vector2 inBlockNum)
    {
        _startX = inStartPos.x;
        // The y axis is stored negated, and getBoxId negates the input y too, so box row indices
        // grow as screen y decreases.
        _startY = -inStartPos.y;
        // Each box spans one fifth of the whole area; for example, a block size of 100 with 5
        // blocks gives 500 / 5 = 100 units per box.
        _separateX = (inBlockSize.x * inBlockNum.x) / _separateNum;
        _separateY = (inBlockSize.y * inBlockNum.y) / _separateNum;
        initBoxes();
    }

    // 引数はスクリーン座標
    public Vector2 getBoxId(Vector2 inPos)
    {
        // The int cast truncates toward zero, and the clamps below pin anything outside the area
        // to the edge boxes, so every result is a whole-number key from 0 to 4 that exists in the
        // tables.
        int id_x = (int)((inPos.x - _startX) / _separateX);
        int id_y = (int)((-inPos.y - _startY) / _separateY);
        if (id_x < 0) id_x = 0;
        if (id_y < 0) id_y = 0;
        if (_separateNum <= id_x) id_x = _separateNum - 1;
        if (_separateNum <= id_y) id_y = _separateNum - 1;
        return new Vector2((float)id_x, (float)id_y);
    }

    public void setBoxes(Vector2 inPos, int inRange, int inUnitId)
    {
        // Clearing first lets a moved unit be registered again; otherwise the Add below would
        // throw on the existing unit key.
        removeBoxes(inUnitId);

        Vector2 centerBoxCellPos = getBoxId(inPos);
        _unitBoxIds.Add(inUnitId, centerBoxCellPos);
        _boxUnitIds[centerBoxCellPos].Add(inUnitId);

        // The range square's corners are mapped to boxes: with 100-unit boxes starting at (0,0),
        // position (250,-150) and range 60 give start box (1,0) and end box (3,2), so rangeSize is
        // 3 * 3 = 9.
        Vector2 startRangeBoxCellPos = getBoxId(new Vector2(inPos.x - inRange, inPos.y + inRange));
        Vector2 endRangeBoxCellPos = getBoxId(new Vector2(inPos.x + inRange, inPos.y - inRange));
        int rangeSize = (((int)endRangeBoxCellPos.x - (int)startRangeBoxCellPos.x) + 1) * (((int)endRangeBoxCellPos.y - (int)startRangeBoxCellPos.y) + 1);
        Vector2[] rangeBoxCellPos = new Vector2[rangeSize];

        int i = 0;
        for (int x = (int)startRangeBoxCellPos.x; x <= (int)endRangeBoxCellPos.x; x++)
        {
            for (int y = (int)startRangeBoxCellPos.y; y <= (int)endRangeBoxCellPos.y; y++)
            {
                rangeBoxCellPos[i++] = new Vector2((float)x, (float)y);
                _boxUnitRangeIds[new Vector2((float)x, (float)y)].Add(inUnitId);
            }
        }
        _unitRangeBoxIds.Add(inUnitId, rangeBoxCellPos);
    }

    // ボックス内のユニットIDを取得
    public List<int> getUnitFromBoxes(Vector2 inBoxcelPos)
    {
        // Throws if the key is not one of the 25 whole-number boxes, so pass values taken from
        // getBoxId.
        return _boxUnitIds[inBoxcelPos];
    }

    // 引数はスクリーン座標
    public List<int> getUnitRangeFromBoxes(Vector2 inPos)
    {
        return _boxUnitRangeIds[getBoxId(inPos)];
    }

    public Vector2[] getBoxPosFromUnitRange(int inUnitId)
    {
        return _unitRangeBoxIds[inUnitId];
    }

    public void removeBoxes(int inUnitId)
    {
        // setBoxes fills _unitBoxIds and _unitRangeBoxIds together, so one key check covers both.
        if (!_unitRangeBoxIds.ContainsKey(inUnitId)) return;

        _boxUnitIds[_unitBoxIds[inUnitId]].Remove(inUnitId);
        _unitBoxIds.Remove(inUnitId);

        foreach (Vector2 boxId in _unitRangeBoxIds[inUnitId])
        {
            if (_boxUnitRangeIds[boxId].Contains(inUnitId))
            {
                _boxUnitRangeIds[boxId].Remove(inUnitId);
            }
        }
        _unitRangeBoxIds.Remove(inUnitId);
    }

    public void setExtraRange(int inUnitId, Vector2 inCenterPos, float inRange)
    {
        Vector2 startRangeBoxCellPos = getBoxId(new Vector2(inCenterPos.x - inRange, inCenterPos.y + inRange));
        Vector2 endRangeBoxCellPos = getBoxId(new Vector2(inCenterPos.x + inRange, inCenterPos.y - inRange));
        for (int x = (int)startRangeBoxCellPos.x; x <= (int)endRangeBoxCellPos.x; x++)
        {
            for (int y = (int)startRangeBoxCellPos.y; y <= (int)endRangeBoxCellPos.y; y++)
            {
                // Entries are not deduplicated; each call adds the id again to every covered box
                // until removeExtraRanges runs.
                _extraRangeIds[new Vector2((float)x, (float)y)].Add(inUnitId);
            }
        }
    }

    public List<int> getExtraRanges(Vector2 inPos)
    {
        return _extraRangeIds[getBoxId(inPos)];
    }

    public void removeExtraRanges()
    {
        // Lists are cleared rather than removed, so every box key stays present for
        // getExtraRanges.
        foreach (Vector2 boxId in _extraRangeIds.Keys)
        {
            _extraRangeIds[boxId].Clear();
        }
    }

    public void initBoxes()
    {
        // Replacing the dictionaries discards every registered unit and extra range.
        _unitBoxIds = new Dictionary<int, Vector2>();
        _unitRangeBoxIds = new Dictionary<int, Vector2[]>();
        _boxUnitIds = new Dictionary<Vector2, List<int>>();
        _boxUnitRangeIds = new Dictionary<Vector2, List<int>>();
        _extraRangeIds = new Dictionary<Vector2, List<int>>();
        for (int x = 0; x < _separateNum; x++)
        {
            for (int y = 0; y < _separateNum; y++)
            {
                _boxUnitIds.Add(new Vector2((float)x, (float)y), new List<int>());
                _boxUnitRangeIds.Add(new Vector2((float)x, (float)y), new List<int>());
                _extraRangeIds.Add(new Vector2((float)x, (float)y), new List<int>());
            }
        }
    }
}
