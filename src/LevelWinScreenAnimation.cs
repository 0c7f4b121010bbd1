/*
 * Jitters a screen element around its start position. Every 0.1 s it picks random signs for a ±0.2
 * x and ±0.1 y offset and holds that offset until the next pick.
 */
using UnityEngine;

public class LevelWinScreenAnimation : MonoBehaviour
{
    private Vector3 startPos;
    private float distance = 0.2f;
    private Vector3 offset = Vector3.zero;
    private float lastUpdate = 0f;
    private float updateInterval = 0.1f;
    void Start()
    {
        startPos = transform.localPosition;
    }
    void Update()
    {
        if(Time.time - lastUpdate > updateInterval){
            offset.x = (Random.value > 0.5f ? 1 : -1) * distance;
            offset.y = (Random.value > 0.5f ? 1 : -1) * distance * 0.5f;
            lastUpdate = Time.time;
        }
        // The offset is reapplied every frame, so the position holds still between picks.
        transform.localPosition = startPos + offset;
    }
}
