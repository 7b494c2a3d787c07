/*
 * Computes, for every reachable floor tile, its distance and step direction from the nearest goal,
 * and stores them as nextDist and nextDir on the map's hex data. searchRoad resets the data and
 * runs the search; isSetStart then reports whether every start was reached. The search grows
 * outward from all goals at once, costing 10 per straight step and 14 per diagonal, using buckets
 * keyed by distance that are handled in increasing order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapData {
	/// <summary>
	/// Largest distance queued so far; the bucket scan stops once it passes this value.
	/// </summary>
	private int _maxDist           = 0;
	private	int _streetDist        = 10;
	private int _slantDist         = 14;
	
	/// <summary>
	/// Buckets mapping a distance to the tile positions queued at that distance.
	/// </summary>
	private Dictionary<int,ArrayList> _currSearchMap {get; set;}
	private MapManager _mapManager {get; set;}
	private MapMaster _mapMaster {
		get{return _mapManager.mapMaster;}
	}
		
	public MapData(MapManager mapManager) {
		_mapManager = mapManager;
		_currSearchMap = new Dictionary<int, ArrayList>();
	}
	
	public void searchRoad() {
		_currSearchMap.Clear();
		// Clearing the buckets and resetting the hex data must come before the search, so that no
		// old distance blocks a new one.
		_mapMaster.resetNextHexData();
		_setDistance();
	}
	
	public bool isSetStart() {
		foreach(Vector2 start in _mapMaster.startPos.Values) {
			// A negative nextDist means the search never reached that start. With no starts, the
			// result is true.
			if(_mapMaster.getHexData(start).nextDist < 0) {return false;}
		}
		return true;
	}
	
	private void _setDistance() {
		_maxDist = 0;
	
		int searchDist = 0;
		foreach(Vector2 goal in _mapMaster.goalPos.Values) {
			_setCurrSearch(0, goal);
		}
		
		// Every distance is a sum of 10s and 14s, so it is even, and stepping by 2 visits every
		// bucket. A goal gives 0; a straight neighbour gives 10, a diagonal 14, and two straight
		// steps 20.
		while(_maxDist >= searchDist) {
			if(_currSearchMap.ContainsKey(searchDist)) {
				// New entries are queued at least 10 higher, so the bucket being walked never
				// grows during the loop.
				for(int i=0;i<_currSearchMap[searchDist].Count;i++) {
					_bakeAroundHexData(searchDist, (Vector2)_currSearchMap[searchDist][i]);
				}
				_currSearchMap.Remove(searchDist);
				searchDist+=2;
			} else {
				searchDist+=2;
			}
		}
	}
	
	private void _bakeAroundHexData(int inSearchDist, Vector2 mapPos) {

		// Row y-1 is the top neighbour, because rows grow downward.
		Vector2 top        = new Vector2(mapPos.x,     mapPos.y-1);	
		Vector2 right      = new Vector2(mapPos.x+1,   mapPos.y);
		Vector2 under      = new Vector2(mapPos.x,     mapPos.y+1);
		Vector2 left       = new Vector2(mapPos.x-1,   mapPos.y);
		
		bool isTop   = _isSetDistance(top,   inSearchDist+_streetDist, MapManager.FloorDir.TOP);
		bool isRight = _isSetDistance(right, inSearchDist+_streetDist, MapManager.FloorDir.RIGHT);
		bool isUnder = _isSetDistance(under, inSearchDist+_streetDist, MapManager.FloorDir.UNDER);
		bool isLeft  = _isSetDistance(left,  inSearchDist+_streetDist, MapManager.FloorDir.LEFT);
		
			
		// A diagonal is only taken when both adjacent straight tiles can be entered, so paths never
		// cut a corner past a wall.
		if(isTop && isRight)   {_isSetDistance(new Vector2(mapPos.x+1, mapPos.y-1), inSearchDist+_slantDist, MapManager.FloorDir.TOP_RIGHT);}
		if(isRight && isUnder) {_isSetDistance(new Vector2(mapPos.x+1, mapPos.y+1), inSearchDist+_slantDist, MapManager.FloorDir.UNDER_RIGHT);}
		if(isUnder && isLeft)  {_isSetDistance(new Vector2(mapPos.x-1, mapPos.y+1), inSearchDist+_slantDist, MapManager.FloorDir.UNDER_LEFT);}
		if(isLeft && isTop)    {_isSetDistance(new Vector2(mapPos.x-1, mapPos.y-1), inSearchDist+_slantDist, MapManager.FloorDir.TOP_LEFT);}
	}
	
	private bool _isSetDistance(Vector2 mapPos, int inDistance, MapManager.FloorDir inDir) {
		if(!_mapManager.isFloor(mapPos)) {return false;}
		// A value below -1 marks a tile that can't be entered. A value from 0 to inDistance is
		// kept. A value of -1, or one above inDistance, is overwritten.
		int nextDist = _mapMaster.getHexData(mapPos).getNext();
		if(nextDist < -1) {return false;}
		// Keeps an existing shorter or equal distance; only a strictly shorter path overwrites it
		// and re-queues the tile. Either way the tile can be entered.
		if(0 <= nextDist && nextDist <= inDistance) {return true;}
		_mapMaster.getHexData(mapPos).nextDist = inDistance;
		// nextDir is the direction of the step from the tile being expanded into this one. For
		// example, it is RIGHT for the tile to the right of a goal.
		_mapMaster.getHexData(mapPos).nextDir = inDir;
		_setCurrSearch(inDistance, mapPos);
		_maxDist = Mathf.Max(_maxDist, inDistance);
		return true;
	}
	
	private void _setCurrSearch(int dist, Vector2 mapPos) {
		if(!_currSearchMap.ContainsKey(dist)) {
			_currSearchMap.Add(dist, new ArrayList());
		}
		// The same tile may be queued again at a smaller distance. Its later, larger entry changes
		// no neighbour, since each already holds a smaller value.
		_currSearchMap[dist].Add(mapPos);
	}
}
