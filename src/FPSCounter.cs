using UnityEngine;

/// <summary>
/// Attach to a GameObject along with a UILabel for a simple frames-per-second counter.
/// </summary>
[RequireComponent( typeof ( UILabel ))]
public class FPSCounter : MonoBehaviour
{
    private const string FPS_TXT = "{0} fps";
    private UILabel m_FPSLabel;
    int frameCount = 0;
    float deltaTime = 0f;
    float fps = 0f;
    int updateRate = 4; // 4 updates per sec.

    private void Awake()
    {
        m_FPSLabel = GetComponent<UILabel>();
    }

    void Update()
    {
        frameCount++;
        deltaTime += Time.deltaTime;

        // Recomputes four times per second; subtracting the interval rather than resetting carries
        // leftover time forward, e.g. 0.27s elapsed leaves 0.02s for the next window.
        if( deltaTime > 1.0 / updateRate )
        {
            fps = frameCount / deltaTime;
            frameCount = 0;
            deltaTime -= 1.0f / updateRate;
            m_FPSLabel.text = string.Format( FPS_TXT, (int)fps );
        }
    }
}
