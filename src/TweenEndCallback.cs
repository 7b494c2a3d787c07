using UnityEngine;

// Called once when a tween reaches its end, with the tween that finished.
public delegate void TweenEndCallback(TweenData tweenData);
