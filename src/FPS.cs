/*
 * Shows a frame rate on screen: each Update adds timeScale divided by deltaTime, and every
 * updateInterval seconds the average over the collected frames is formatted with two decimals and
 * drawn by OnGUI.
 */
using UnityEngine;

/// <summary>
/// 测试用FPS脚本
/// </summary>
public class FPS : MonoBehaviour
{
    private float accum = 0;
    private int frames = 0;
    private float timeleft = 0;
    private string s = " ";
    
    public float updateInterval = 0.5f;


    private void Start()
    {
        timeleft = updateInterval;
        Profiler.enabled = true;
    }

    private void Update()
    {
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        frames++;

        if (timeleft <= 0.0)
        {
            this.s = string.Format("{0:F2}", accum / frames);
            timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }
    }

    private void OnGUI()
    {
        GUI.TextField(new Rect(0, Screen.height * 0.2f, 100, 50), s);
    }
}
