using UnityEngine;

// Receives a tween's value every frame, and exactly its end value on the last one.
public delegate void TweenValueDelegate(float value);
