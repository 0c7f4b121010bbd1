/*
 * Jumps a screen element between four points around its start position. Time is rounded down to
 * 0.1 s steps, and the signs of a sine and a cosine choose ±2 on x and ±1 on y.
 */
using UnityEngine;

public class GameOverScreenAnimation : MonoBehaviour
{
    private Vector3 startPos;
    private float speed = 5f;
    private float distance = 2f;
    private void Start()
    {
        startPos = transform.localPosition;
    }
    private void Update()
    {
        float tick = 0.1f;
        // Rounds time down to the step; 1.37 becomes 1.3, so the position only changes every 0.1
        // s.
        float time = Mathf.Floor(Time.time / tick) * tick;

        float offsetX = Mathf.Sign(Mathf.Sin(time * speed)) * distance;
        float offsetY = Mathf.Sign(Mathf.Cos(time * speed * 1.3f)) * distance * 0.5f;

        transform.localPosition = startPos + new Vector3(offsetX, offsetY, 0f);
    }
}
