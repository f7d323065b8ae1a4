/*
 * Reads the stored graphics level once at startup, switches the camera post effects by tier, then
 * removes itself.
 */
using UnityEngine;

public sealed class CameraGraphicsSettings : MonoBehaviour
{
    private void Awake()
    {
        var bloom = GetComponent<BloomEffect>();
        var vignette = GetComponent<Vignette>();
        var shockWave = GetComponent<ShockWave>();

        float graphicsSettings = SecuredStorage.GetFloat(Constants.Settings.GRAPHICS, Constants.Settings.DEFAULT_LEVEL);
        // Below 0.25 turns all three effects off, above 0.75 turns all of them on, and otherwise
        // only ShockWave stays on; the default 0.5 falls in that middle tier.
        if (graphicsSettings < 0.25f)
        {
            bloom.enabled = false;
            vignette.enabled = false;
            shockWave.enabled = false;
        }
        else if (graphicsSettings > 0.75f)
        {
            bloom.enabled = true;
            vignette.enabled = true;
            shockWave.enabled = true;
        }
        else
        {
            bloom.enabled = false;
            vignette.enabled = false;
            shockWave.enabled = true;
        }

        Destroy(this);
    }
}
